using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using ResponseTeacher;
using Xunit;

namespace VelleVio.Tests
{
    public class ResponseDataStoreTests
    {
        static string NewDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "vv-tags-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        static string Column0(DataTable t)
        {
            List<string> values = new List<string>();
            foreach (DataRow row in t.Rows) values.Add(Convert.ToString(row[0]));
            return string.Join(",", values.ToArray());
        }

        [Fact]
        public void MetaTagDatabaseIsCreatedAndSavingReplacesTheTags()
        {
            string dir = NewDir();
            ResponseDataStoreDotNet store = new ResponseDataStoreDotNet(dir);
            Assert.True(store.CreateMetaTagDatabase());
            Assert.True(File.Exists(Path.Combine(dir, "metatags.db")));

            Assert.True(store.SaveMetaDataTags(new List<string> { "12", "34" }));
            Assert.Equal("12,34", Column0(store.GetAllMetaDataTags()));
            Assert.Equal("34", Column0(store.GetMetaDataTagsBasedOnResourceID("34")));

            Assert.True(store.SaveMetaDataTags(new List<string> { "5" }));
            store.CloseConnection();
            Assert.Equal("5", Column0(new ResponseDataStoreDotNet(dir).GetAllMetaDataTags()));
        }

        [Fact]
        public void MruAndCustomTagTablesLandInTheDatabaseDirectory()
        {
            string dir = NewDir();
            ResponseDataStoreDotNet store = new ResponseDataStoreDotNet(dir);
            Assert.True(store.CreateMruTagTable());
            Assert.True(store.SaveMruTags(store.GetMruDbFileName(), new List<string> { "7", "8" }));
            Assert.Equal("7,8", Column0(store.GetAllMruTags(store.GetMruDbFileName())));
            Assert.True(File.Exists(Path.Combine(dir, "mructags.db")));

            Assert.True(store.CreateCustomTagsTable());
            Assert.Equal(0, store.GetAllCustomTags().Rows.Count);
        }
    }
}
