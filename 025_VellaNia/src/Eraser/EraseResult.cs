/*
 * Pairs the modified flag with the edited point list. NotModified carries a null list, so callers
 * should check IsModified before they read Result.
 */
using System.Collections.Generic;
using VellaNia.Model;

namespace VellaNia.Eraser
{
    public struct EraseResult
    {
        private bool _modified;
        private List<InkPoint> _result;

        public EraseResult(bool modified, List<InkPoint> result)
        {
            _modified = modified;
            _result = result;
        }

        public static EraseResult NotModified
        {
            get
            {
                return new EraseResult(false, null);
            }
        }

        public bool IsModified
        {
            get
            {
                return _modified;
            }
        }

        public List<InkPoint> Result
        {
            get
            {
                return _result;
            }
        }
    }
}
