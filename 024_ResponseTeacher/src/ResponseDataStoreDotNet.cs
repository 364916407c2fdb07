/*
 * Reads lookup data from SQLite files kept in one directory: countries, authorities, curricula,
 * grades, subjects, standards, tag categories and tags. It also stores user tag lists in other
 * SQLite files in that directory. The query and update methods build a SQL string and pass it,
 * with a bare file name, to GetQueryResults or ExecSQL. Those two share one connection and reopen
 * it only when the file name differs from the one opened last. Values reach the SQL either as
 * quoted literals escaped by EscapeSqlValue, or as named parameters built by AddListParameters and
 * ToSqlValue.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Data;

namespace ResponseTeacher
{
    /// <summary>
    /// Keeps one open SQLiteConnection at a time. Alternating between files, such as index.db and a
    /// curriculum database, closes and reopens that connection on every switch.
    /// </summary>
    public class ResponseDataStoreDotNet
    {
        /// <summary>
        /// Connection reference to SQLite database to read the standards list.
        /// </summary>
        private SQLiteConnection m_connection;

        /// <summary>
        /// Directory path (Folder) containing the standard and extension databases
        /// </summary>
        private string m_databaseDir;

        /// <summary>
        /// Database name being used currently.
        /// </summary>
        private string m_currentDB;

        /// <summary>
        /// The directory is only stored here; no file is opened until the first query or statement.
        /// </summary>
        public ResponseDataStoreDotNet(string dir)
        {
            m_connection = null;
            m_currentDB = "";
            m_databaseDir = dir;
        }

        /// <summary>
        /// With an empty directory, Path.Combine yields the bare file name, so files are looked up
        /// relative to the process working directory.
        /// </summary>
        public ResponseDataStoreDotNet()
        {
            m_connection = null;
            m_currentDB = "";
            m_databaseDir = "";
        }

        /// <summary>
        /// Clearing m_currentDB makes the next call reopen against the new directory. The old
        /// connection stays open until then, when the switching code closes it.
        /// </summary>
        public void SetDatabaseDirectory(string dir)
        {
            m_databaseDir = dir;
            m_currentDB = "";
        }

        /// <summary>
        /// The closed connection object is kept. Clearing m_currentDB makes the next call replace
        /// it rather than use it.
        /// </summary>
        public void CloseConnection()
        {
            if (m_connection != null)
            {
                m_connection.Close();
                m_currentDB = "";
            }
        }

        /// <summary>
        /// Returns the first column of the first row of the version table in index.db, cast to
        /// string. The table must hold at least one row with a text value.
        /// </summary>
        public string GetVersion()
        {
            string strSql = "select version from version";
            DataTable results;

            results = GetQueryResults(strSql, "index.db");
            return (string)results.Rows[0].ItemArray[0];
        }

        public DataTable GetAllCountries()
        {
            string strSql = "select CountryID, Name,CountryCode from country";
            DataTable results;

            results = GetQueryResults(strSql, "index.db");
            return results;
        }

        /// <summary>
        /// Returns a table rather than a single value; an unknown code yields a table with no rows.
        /// </summary>
        public DataTable GetCountryId(string countryCode)
        {
            string strSql = "select CountryID from country where CountryCode='%s'";
            DataTable results;

            // The code is placed inside single quotes, so doubling its quotes keeps a value like
            // O'Neil from ending the literal early.
            strSql = strSql.Replace("%s", EscapeSqlValue(countryCode));
            results = GetQueryResults(strSql, "index.db");
            return results;
        }

        public DataTable GetAuthorityBasedOnCountryID(string countryID)
        {
            string strSql = "select AuthorityID, Name, LocalDatabaseName from authority where CountryID='%s'";
            DataTable results;

            strSql = strSql.Replace("%s", EscapeSqlValue(countryID));
            results = GetQueryResults(strSql, "index.db");
            return results;
        }


        /// <summary>
        /// The two %s markers take different values, so a single Replace cannot fill them; the loop
        /// walks the template and fills them in order. For countryID 7 and authority St. Mary's,
        /// the result ends with CountryID='7' and AuthorityName='St. Mary''s'.
        /// </summary>
        public DataTable GetCurriculumBasedOnCountryIDAuthorityName(string countryID, string authorityName)
        {
            string strSql = "select CurriculumID, Name, LocalDatabaseName from curriculum where CountryID='%s' and AuthorityName='%s'";
            DataTable results;

            string finalSql = "";
            int subStrCount = 0;
            for (int lp = 0; lp < strSql.Length; lp++)
            {
                // The bound check keeps strSql[lp + 1] inside the string if a lone % ended the
                // template. The lp++ below skips the s of the marker.
                if (lp < (strSql.Length - 1) && strSql[lp] == '%' && strSql[lp + 1] == 's')
                {
                    if (subStrCount == 0)
                    {
                        finalSql += EscapeSqlValue(countryID);
                    }
                    else
                    {
                        finalSql += EscapeSqlValue(authorityName);
                    }
                    subStrCount++;
                    lp++;
                }
                else
                {
                    finalSql += strSql[lp];
                }
            }
            results = GetQueryResults(finalSql, "index.db");
            return results;
        }


        public DataTable GetAllGrades(string database)
        {
            // Ordering by to_grade_int rather than to_grade keeps the sort numeric.
            string strSql = "select distinct to_grade, to_grade_int from Standard order by to_grade_int";
            DataTable results;

            results = GetQueryResults(strSql, database);
            return results;
        }


        /// <summary>
        /// Runs two queries against the same database. The first finds the SubjectIDList of every
        /// standard whose to- or from-grade is 0 or in gradeIntSet; each list holds comma-separated
        /// IDs, merged without duplicates in first-seen order. The second query returns the
        /// Subjects rows with those IDs. Example: gradeIntSet 3,4 with lists 1,2 and 2,3 gives the
        /// ID set 1,2,3.
        /// </summary>
        public DataTable GetAllSubjects(string database, string gradeIntSet)
        {
            string strSql = "select distinct SubjectIDList from Standard where (to_grade_int in (0,%s)) or (from_grade_int in (0,%s))";
            DataTable results;
            List<string> subjectIDSet;
            string prunedSubIDSet;
            char[] splitters={','};
            int resIndex;
            string[] subjSet;
            int subIndex;

            List<SQLiteParameter> gradeParameters = new List<SQLiteParameter>();
            // Both %s markers receive the same names, such as @grade0,@grade1. SQLite binds a
            // named parameter everywhere it appears, so the list holds each value once.
            strSql = strSql.Replace("%s", AddListParameters(gradeIntSet, "grade", gradeParameters));
            results = GetQueryResults(strSql, database, gradeParameters);
            subjectIDSet = new List<string>();
            for (resIndex = 0; resIndex < results.Rows.Count; resIndex++)
            {
				// Split keeps empty pieces, for example from 1,,2 or a trailing comma; the length
				// check drops them.
				foreach (string sub in ((string)results.Rows[resIndex].ItemArray[0]).Split(splitters))
				{
					if (sub.Length > 0 && !(subjectIDSet.Contains(sub)))
					{
						subjectIDSet.Add(sub);
					}
				}
            }
            prunedSubIDSet = "";
            for (subIndex = 0; subIndex < subjectIDSet.Count; subIndex++)
            {
                prunedSubIDSet += subjectIDSet[subIndex];
                if (subIndex < (subjectIDSet.Count - 1))
                {
                    prunedSubIDSet += ",";
                }
            }
            strSql = "select Subjects.* from Subjects where Subjects.SubjectID in (%s)";
            List<SQLiteParameter> subjectParameters = new List<SQLiteParameter>();
			// The rebuilt ID string goes through AddListParameters again, so numeric IDs are bound
			// as integers.
			strSql = strSql.Replace("%s", AddListParameters(prunedSubIDSet, "subject", subjectParameters));
            results = GetQueryResults(strSql, database, subjectParameters);
            return results;
        }


        public DataTable GetAllSubjects(string database)
        {
            string strSql = "select * from subjects order by Name";
            DataTable results;

            results = GetQueryResults(strSql, database);
            return results;
        }

        public DataTable GetAllExtensionCateogries()
        {
            string strSql = "select TagCategoryID, TagCategoryName from TagCategories order by TagCategoryName";
            DataTable results;

            results = GetQueryResults(strSql, "extension.db");
            return results;
        }

        public DataTable GetTagsBasedOnCategoryID(string categoryID)
        {
            // metatagid joins the category and tag IDs with AA between them; category 5 and tag 12
            // give 5AA12.
            string strSql = "select TagID, TagText, (TagCategoryID || 'AA' || TagID) as metatagid  from tags where TagCategoryID='%s'";
            DataTable results;

            strSql = strSql.Replace("%s", EscapeSqlValue(categoryID));
            results = GetQueryResults(strSql, "extension.db");
            return results;
        }

        /// <summary>
        /// A standard matches when its grade span overlaps the range from minGrade to maxGrade. For
        /// min 3 and max 5, a standard from grade 4 to 6 passes because 4 &lt;= 5 and 6 &gt;= 3.
        /// SubjectIdList must equal the given text exactly, so 1,2 does not match a stored 2,1.
        /// </summary>
        public DataTable GetStandardsOnSubjects(string database, string maxGrade, string minGrade, string subjectIDList)
        {
            string strSql = "select StandardId, to_grade, from_grade, SubjectIdList, DisplayText from Standard "
            + "where (from_grade_int <= %s) and (to_grade_int >= %s) and (SubjectIdList='%s')";
            DataTable results;

            string finalSql = "";
            int subStrCount = 0;
            for (int lp = 0; lp < strSql.Length; lp++)
            {
                // Marker order fixes the mapping: the first becomes @maxGrade, the second
                // @minGrade, and the third the escaped subject list inside the template's quotes.
                if (lp < (strSql.Length - 1) && strSql[lp] == '%' && strSql[lp + 1] == 's')
                {
                    if (subStrCount == 0)
                    {
                        finalSql += "@maxGrade";
                    }
                    else if (subStrCount == 1)
                    {
                        finalSql += "@minGrade";
                    }
                    else if (subStrCount == 2)
                    {
                        finalSql += EscapeSqlValue(subjectIDList);
                    }
                    subStrCount++;
                    lp++;
                }
                else
                {
                    finalSql += strSql[lp];
                }
            }
            List<SQLiteParameter> gradeParameters = new List<SQLiteParameter>();
            // ToSqlValue turns numeric strings into long, so the comparison with the _int columns
            // is numeric rather than textual.
            gradeParameters.Add(new SQLiteParameter("@maxGrade", ToSqlValue(maxGrade)));
            gradeParameters.Add(new SQLiteParameter("@minGrade", ToSqlValue(minGrade)));
            results = GetQueryResults(finalSql, database, gradeParameters);
            return results;
        }

        /// <summary>
        /// synchronous OFF stops SQLite waiting for the disk during setup, and journal_mode MEMORY
        /// keeps the rollback journal in memory; synchronous is set back ON at the end. The table
        /// is created only if absent, so repeated calls keep existing tags. Any failing step ends
        /// the method with false.
        /// </summary>
        public bool CreateCustomTagsTable()
        {
            string strSql = "PRAGMA synchronous = OFF";
            if (!ExecSQL(strSql, "customtags.db")) return false;
             strSql = "PRAGMA journal_mode = MEMORY;";
            if (!ExecSQL(strSql, "customtags.db")) return false;
            strSql = "create table IF NOT EXISTS [customtags] ([customtagid] TEXT NULL, [customtagdescription] TEXT NULL, [customcategoryid] TEXT, [tagdisplayorder] INT, [customtagkeywords] TEXT)";
            if (!ExecSQL(strSql, "customtags.db")) return false;
            strSql = "PRAGMA synchronous = ON";

          return ExecSQL(strSql, "customtags.db");
        }

        public bool UpdateCustomTag(string id, string description)
        {
            // The first marker takes the description and the second the ID, matching the order in
            // the loop below.
            string strSql = "update [customtags] set [customtagdescription]='%s' where [customtagid]='%s'";
            string finalSql = "";
            int subStrCount = 0;
            for (int lp = 0; lp < strSql.Length; lp++)
            {
                if (lp < (strSql.Length - 1) && strSql[lp] == '%' && strSql[lp + 1] == 's')
                {
                    if (subStrCount == 0)
                    {
                        finalSql += EscapeSqlValue(description);
                    }
                    else
                    {
                        finalSql += EscapeSqlValue(id);
                    }
                    subStrCount++;
                    lp++;
                }
                else
                {
                    finalSql += strSql[lp];
                }
            }
            return ExecSQL(finalSql, "customtags.db");
        }

        public bool DeleteCustomTag(string idset)
        {
            string strSql = "delete from [customtags] where [customtagid] in (%s)";
            List<SQLiteParameter> idParameters = new List<SQLiteParameter>();
            strSql = strSql.Replace("%s", AddListParameters(idset, "id", idParameters));
            return ExecSQL(strSql, "customtags.db", idParameters);
        }

        public DataTable GetAllCustomTags()
        {
            string strSql = "select customtagid, customtagdescription, customcategoryid from customtags";
            DataTable results;

            results = GetQueryResults(strSql, "customtags.db");
            return results;

        }
        /// <summary>
        /// Builds metatags.db with the alluserresmetatags table and a control table, then inserts
        /// the META_TAGS_ON value. The insert has no existence check, so each call adds another row
        /// to metatagctrls.
        /// </summary>
        public bool CreateMetaTagDatabase()
        {
            bool bStatus;
            bStatus = CreateDbTable("metatags.db");
            if (!bStatus) return false;
            string strCreate = "CREATE TABLE IF NOT EXISTS [metatagctrls] " +
                    "([meta_tags_control] INTEGER)";
            bStatus = ExecSQL(strCreate, "metatags.db");
            if (!bStatus) return false;
            string strInsert = string.Format("insert into [metatagctrls] values({0})", Resources.META_TAGS_ON);
            bStatus = ExecSQL(strInsert, "metatags.db");
            return bStatus;

        }
        public bool CreateMetaTagTable()
        {
            bool bStatus;
            bStatus = CreateDbTable("metatags.db");
            return bStatus;
        }

        /// <summary>
        /// Replaces the whole tag list: all rows are deleted, then each value is inserted by its
        /// own statement. The first failing statement returns false without running the rest,
        /// leaving the rows inserted up to that point.
        /// </summary>
        public bool SaveMetaDataTags(List<string> values)
        {
            string strSql;
            bool bRet;

            strSql = "PRAGMA synchronous = OFF";
            if (!ExecSQL(strSql, "metatags.db")) return false;
            strSql = "delete from [alluserresmetatags]";
            if (!ExecSQL(strSql, "metatags.db")) return false;

            foreach (string rec in values)
            {
                // The column is declared int, so SQLite's integer affinity stores a quoted numeric
                // value such as '42' as an integer, while other text stays text.
                strSql = "insert into [alluserresmetatags] values('%s')";
                strSql = strSql.Replace("%s", EscapeSqlValue(rec));
                if (!ExecSQL(strSql, "metatags.db")) return false;
            }
            strSql = "PRAGMA synchronous = ON";
            if (ExecSQL(strSql, "metatags.db")) bRet = true; else bRet = false;
            return bRet;
        }

        public DataTable GetAllMetaDataTags()
        {
            string strSql = "select * from alluserresmetatags";
            DataTable results;

            results = GetQueryResults(strSql, "metatags.db");
            return results;

        }

        public DataTable GetMetaDataTagsBasedOnResourceID(string resourceid)
        {
            string strSql = "select * from alluserresmetatags where [metatagid]='%s'";
            DataTable results;

            strSql = strSql.Replace("%s", EscapeSqlValue(resourceid));
            results = GetQueryResults(strSql, "metatags.db");
            return results;

        }
        public bool CreateMruTagTable()
        {
            string dbFileName = null;

            dbFileName = "mructags.db";
            return CreateDbTable(dbFileName);
        }
        
        /// <summary>
        /// Does the same replace-all as SaveMetaDataTags against a file the caller chooses, but it
        /// ignores the delete result, so a failed delete does not stop the inserts. Path.Combine
        /// returns a rooted dbFilePath unchanged, so that file can lie outside the database
        /// directory.
        /// </summary>
        public bool SaveMruTags(string dbFilePath, List<string> values)
        {
            string strSql;
            bool bRet;

            if (!ExecSQL("PRAGMA synchronous = OFF", dbFilePath)) return false;

             ExecSQL("delete from [alluserresmetatags]", dbFilePath);
          
            foreach (string rec in values)
            {
                strSql = "insert into [alluserresmetatags] values('%s')";
                strSql = strSql.Replace("%s", EscapeSqlValue(rec));
                if (!ExecSQL(strSql, dbFilePath)) return false;
            }
            strSql = "PRAGMA synchronous = ON";
            if (ExecSQL(strSql, dbFilePath)) bRet = true; else bRet = false;
            return bRet;
        }

        public DataTable GetAllMruTags(string dbFilePath)
        {
            string strSql = "select * from alluserresmetatags";
            DataTable results;

            results = GetQueryResults(strSql, dbFilePath);
            return results;
        }

        /// <summary>
        /// Matches the name CreateMruTagTable uses, so it can be passed to SaveMruTags and
        /// GetAllMruTags.
        /// </summary>
        public string GetMruDbFileName()
        {
           return "mructags.db";
        }

        private bool CreateDbTable(string dbPath)
        {
            string strSql;
            bool bRet;

            strSql = "PRAGMA synchronous = OFF";
            if (!ExecSQL(strSql, dbPath)) return false;
            strSql = "PRAGMA journal_mode = MEMORY;";
            if (!ExecSQL(strSql, dbPath)) return false;

            strSql = "create table IF NOT EXISTS [alluserresmetatags] ([metatagid] int)";
            if (!ExecSQL(strSql, dbPath)) return false;

            strSql = "PRAGMA synchronous = ON";
            if (ExecSQL(strSql, dbPath)) bRet = true; else bRet = false;
            return bRet;

        }

        /// <summary>
        /// Null passes through unchanged; otherwise each quote is doubled, so it's becomes it''s.
        /// The caller's template supplies the surrounding quotes.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            if (value == null) return null;
            return value.Replace("'", "''");
        }

        private static string AddListParameters(string valueSet, string prefix, List<SQLiteParameter> parameters)
        {
            List<string> names = new List<string>();
            if (valueSet != null)
            {
                foreach (string item in valueSet.Split(','))
                {
                    if (item.Trim().Length == 0) continue;
                    string name = "@" + prefix + names.Count;
                    parameters.Add(new SQLiteParameter(name, ToSqlValue(item)));
                    names.Add(name);
                }
            }
            return string.Join(",", names.ToArray());
        }

        /// <summary>
        /// Converts one list item. Null becomes DBNull. A value wrapped in single quotes is
        /// unwrapped with doubled quotes undone, so 'O''Neil' gives O'Neil. Text that parses as a
        /// long becomes a long, so " 07 " gives 7. Anything else is returned trimmed as a string.
        /// </summary>
        private static object ToSqlValue(string value)
        {
            long number;
            if (value == null) return DBNull.Value;
            value = value.Trim();
            if (value.Length >= 2 && value[0] == '\'' && value[value.Length - 1] == '\'')
            {
                return value.Substring(1, value.Length - 2).Replace("''", "'");
            }
            if (long.TryParse(value, out number)) return number;
            return value;
        }

        private DataTable GetQueryResults(string sql, string database)
        {
            return GetQueryResults(sql, database, null);
        }

        /// <summary>
        /// The connection is opened before the try, so a missing or unopenable file throws to the
        /// caller. A failure while running the query is written to the console and returns null
        /// instead of a table.
        /// </summary>
        private DataTable GetQueryResults(string sql, string database, List<SQLiteParameter> parameters)
        {
            SQLiteCommand cmd;
            SQLiteDataReader dr;
            DataTable retTable;

            retTable = new DataTable();

            // String.Compare is case-sensitive here, so Index.db and index.db count as different
            // files and force a reopen.
            if (String.Compare(database, m_currentDB) != 0)
            {
                string default_db;
                default_db = System.IO.Path.Combine(m_databaseDir, database);
                if (m_connection != null)
                {
                    m_connection.Close();
                }                
                m_connection = new SQLiteConnection("Data Source =" + default_db);
                m_connection.Open();
                m_currentDB = database;
            }
            try
            {
                cmd = new SQLiteCommand(m_connection);
                cmd.CommandText = sql;
                if (parameters != null)
                {
                    foreach (SQLiteParameter parameter in parameters)
                    {
                        cmd.Parameters.Add(parameter);
                    }
                }
                dr = cmd.ExecuteReader();
                // Load reads all rows before the reader is closed, so the returned table no longer
                // depends on the connection.
                retTable.Load(dr);
                dr.Close();
                cmd.Dispose();
                return retTable;
            }
            catch (Exception exp)
            {
                Console.WriteLine(exp.Message);
                return null;
            }
        }

        private bool ExecSQL(string sql, string database)
        {
            return ExecSQL(sql, database, null);
        }

        /// <summary>
        /// Switches connections the same way as GetQueryResults. Returns true if the statement ran
        /// and false after logging any exception, so callers chain steps with early returns.
        /// </summary>
        private bool ExecSQL(string sql, string database, List<SQLiteParameter> parameters)
        {
            SQLiteCommand cmd;

            if (String.Compare(database, m_currentDB) != 0)
            {
                string default_db;
                default_db = System.IO.Path.Combine(m_databaseDir, database);
                if (m_connection != null)
                {
                    m_connection.Close();
                }
                m_connection = new SQLiteConnection("Data Source =" + default_db);
                m_connection.Open();
                m_currentDB = database;
            }
            try
            {
                cmd = new SQLiteCommand(m_connection);
                cmd.CommandText = sql;
                if (parameters != null)
                {
                    foreach (SQLiteParameter parameter in parameters)
                    {
                        cmd.Parameters.Add(parameter);
                    }
                }
                // -1 only means no rows were changed (a PRAGMA or CREATE); errors throw.
                cmd.ExecuteNonQuery();
                return true;
            }
            catch (Exception exp)
            {
                Console.WriteLine(exp.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns the first column of the first row, or null after an exception. It binds no
        /// parameters, so any values must already be in the SQL text.
        /// </summary>
        private object ExecSQLScalar(string sql, string database)
        {
            SQLiteCommand cmd;
            object retObject;

            if (String.Compare(database, m_currentDB) != 0)
            {
                string default_db;
                default_db = System.IO.Path.Combine(m_databaseDir, database);
                if (m_connection != null)
                {
                    m_connection.Close();
                }
                m_connection = new SQLiteConnection("Data Source =" + default_db);
                m_connection.Open();
                m_currentDB = database;
            }
            try
            {
                cmd = new SQLiteCommand(m_connection);
                cmd.CommandText = sql;
                retObject=cmd.ExecuteScalar();
                return retObject;
            }
            catch (Exception exp)
            {
                Console.WriteLine(exp.Message);
                return null;
            }
        }
    }
}
