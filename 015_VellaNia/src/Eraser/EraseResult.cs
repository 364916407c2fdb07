using System.Collections.Generic;
using System.Linq;
using System.Windows;
using VellaNia.Model;

namespace VellaNia.Eraser
{
    /// <summary>
    /// Represents the result of erasing ink from a list of ink points
    /// </summary>
    public struct EraseResult
    {
        /// <summary>
        /// A default EraseResult has the same values as NotModified: false and a null list.
        /// </summary>
        private bool _modified;
        private List<InkPoint> _result;
        

        /// <summary>
        /// Initialize a new instance of the EraseResult
        /// </summary>
        /// <param name="modified">Indicates whether the ink points
        /// were modified (erased) or not.</param>
        /// <param name="result">The remaining points.
        /// The list is empty if the entire stroke was erased.</param>
        public EraseResult(bool modified, List<InkPoint> result)
        {
            _modified = modified;
            // The list is stored by reference, not copied. It is the same list the eraser edited
            // in place.
            _result = result;
        }


        /// <summary>
        /// Result is null here, so callers must check IsModified before reading Result.
        /// </summary>
        public static EraseResult NotModified {
            get { return new EraseResult(false, null); }
        }

        /// <summary>
        /// Indicates whether the ink points were modified (erased) or not.
        /// </summary>
        public bool IsModified
        {
            get { return _modified; }
        }
        
        
       

        /// <summary>
        /// The remaining points.
        /// The list is empty if the entire stroke was erased.
        /// </summary>
        public List<InkPoint> Result
        {
            get { return _result; }
        }
    }
}
