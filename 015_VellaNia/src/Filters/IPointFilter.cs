using System;
using System.Collections.Generic;
using System.Linq;

using VellaNia.Model;

namespace VellaNia.Filters
{
    /// <summary>
    /// Point Filter interface
    /// </summary>
    public class IPointFilter
    {
        /// <summary>
        /// types of filter output
        /// </summary>
        public enum PointFilterOutputType
        {
            OUTPUT_TYPE_START,
            OUTPUT_TYPE_MOVE,
            OUTPUT_TYPE_END
        };

        // parameters of the filter.
        protected List<InkPoint> _outputBuffer = new List<InkPoint>();
        protected Dictionary<String, object> _parameterMap = new Dictionary<string, object>();
        protected bool _isEnabled = true;

        // nodes in the active filters 
        protected IPointFilter _pPrevFilter;
        protected IPointFilter _pNextFilter;

        // Public methods

        /// <summary>
        /// Pass the processed filtered points to the next filter in the list.
        /// </summary>
        public virtual void StartFilter(InkPoint pt)
        {
            this.ClearOutputBuffer();
            OutputPoint(pt, PointFilterOutputType.OUTPUT_TYPE_START);
        }

        /// <summary>
        /// Pass the processed filtered points to the next filter in the list.
        /// </summary>
        public virtual void MoveFilter(InkPoint pt)
        {
            OutputPoint(pt, PointFilterOutputType.OUTPUT_TYPE_MOVE);
        }

        /// <summary>
        /// Pass the processed filtered points to the next filter in the list.
        /// </summary>
        public virtual void EndFilter(InkPoint pt)
        {
            OutputPoint(pt, PointFilterOutputType.OUTPUT_TYPE_END);
        }

        /// <summary>
        /// Set up the next filter in the filter list.
        /// </summary>
        /// <param name="pNextFilter">the next filter in the chain</param>
        public void SetNextFilter(IPointFilter pNextFilter)
        {
            // The equality checks stop the mutual calls between SetNextFilter and
            // SetPreviousFilter from recursing forever. Old neighbours are not unlinked.
            if (_pNextFilter == pNextFilter)
            {
                return;
            }

            _pNextFilter = pNextFilter;

            if (_pNextFilter != null)
            {
                _pNextFilter.SetPreviousFilter(this);
            }
        }

        /// <summary>
        /// Set up the previous filter
        /// </summary>
        /// <param name="pPrevFilter">The previous filter in the chain</param>
        public void SetPreviousFilter(IPointFilter pPrevFilter)
        {
            if (_pPrevFilter == pPrevFilter)
            {
                return;
            }

            _pPrevFilter = pPrevFilter;

            if (_pPrevFilter != null)
            {
                _pPrevFilter.SetNextFilter(this);
            }
        }

        /// <summary>
        /// Return next filterin the list
        /// </summary>
        /// <returns>the next filter</returns>
        public IPointFilter GetNextFilter()
        {
            return _pNextFilter;
        }

        /// <summary>
        /// Return the previous filter in the list 
        /// </summary>
        /// <returns>the previous filter</returns>
        public IPointFilter GetPreviousFilter()
        {
            return _pPrevFilter;
        }

        /// <summary>
        /// get the buffered output points
        /// </summary>
        /// <returns>return all points in output buffer</returns>
        public List<InkPoint> GetOutputBuffer()
        {
            return _outputBuffer;
        }

        /// <summary>
        /// clear all buffered output points
        /// </summary>
        public void ClearOutputBuffer()
        {
            this._outputBuffer.Clear();
        }

        /// <summary>
        /// Let this filter output a point, either the last point in the chain or passing
        /// the point to the next filter in the current filter list.
        /// </summary>
        /// <param name="pt">The point to be pass in the current filter list</param>
        /// <param name="outType">the output type of this point</param>
        public void OutputPoint(InkPoint pt, PointFilterOutputType outType)
        {
            switch (outType)
            {
                case PointFilterOutputType.OUTPUT_TYPE_START:

                    if (_pNextFilter != null)
                    {
                        _pNextFilter.StartFilter(pt);
                    }
                    else
                    {
                        this._outputBuffer.Add(pt);
                    }
                    break;

                case PointFilterOutputType.OUTPUT_TYPE_MOVE:
                    if (_pNextFilter != null)
                    {
                        _pNextFilter.MoveFilter(pt);
                    }
                    else
                    {
                        this._outputBuffer.Add(pt);
                    }
                    break;

                case PointFilterOutputType.OUTPUT_TYPE_END:
                    if (_pNextFilter != null)
                    {
                        _pNextFilter.EndFilter(pt);
                    }
                    else
                    {
                        this._outputBuffer.Add(pt);
                    }
                    break;
            }


        }

        /// <summary>
        /// Return the filter parameter map
        /// </summary>
        public Dictionary<String, object> GetFilterParameterMap()
        {
            return _parameterMap;
        }

        /// <summary>
        /// Set a new parameter level to the current setting of the filter.
        /// </summary>
        /// <param name="paramName"> The name of the parameter</param>
        /// <param name="paramValue"> The value of the parameter</param>
        public void SetFilterParameter(string paramName, object paramValue)
        {
            _parameterMap[paramName] = paramValue;
        }

        public void SetEnabled(bool enabled)
        {
            _isEnabled = enabled;
        }

        public bool IsEnabled()
        {
            return _isEnabled;
        }

        /// <summary>
        /// Get the value of a specified parameter in the filter.
        /// </summary>
        /// <param name="paramName">the name of the parameter</param>
        /// <returns>the value of the specified parameter or null if it doesn't exist</returns>
        public object GetFilterParameter(string paramName)
        {
            // Returns null for a missing key as well as for a key stored with a null value.
            if (_parameterMap.Keys.Contains(paramName))
            {
                return _parameterMap[paramName];
            }
            else
            {
                return null;
            }
        }
    }
}
