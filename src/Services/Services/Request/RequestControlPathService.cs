using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Interfaces.Request.Controls;
using ZalreTia.Interfaces.Services.Request;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalreTia.Services.Services.Request
{
    /// <summary>
    /// Tracks which request-form controls a change has already passed through, so a chain of
    /// dependent updates stops at the first repeat.
    /// </summary>
    public class RequestControlPathService : IRequestControlPathService
    {
        private readonly List<IRequestControl> _visitedControlList = new List<IRequestControl>();

        /// <summary>
        /// True when no control has been visited since the last Clear.
        /// </summary>
        public bool IsNew => _visitedControlList.Count == 0;

        /// <summary>
        /// Decides if the given control can start the control chain propagation
        /// </summary>        
        /// <returns>True if the given control hasn't been visited in the current chain</returns>
        public bool CanPropagate(IRequestControl thisControl)
        {
            // Computed before adding, so a control is recorded even when it is refused, and its
            // second visit returns false.
            var result = _visitedControlList.All(x => x != thisControl);
            _visitedControlList.Add(thisControl);
            return result;
        }

        /// <summary>
        /// Starts a new chain
        /// </summary>
        public void Clear()
        {
            _visitedControlList.Clear();
        }


        /// <summary>
        /// Finds the source of the submitted change
        /// </summary>        
        /// <returns>The database field of sender parameter if it's the first element of the chain
        /// Otherwise the database value of the first visited control</returns>
        public RequestFormDatabaseField GetChangeSource(RequestFormDatabaseField sender)
        {
            if (_visitedControlList == null || _visitedControlList.Count == 0)
                return sender;

            // Relies on the first control's type name matching a RequestFormDatabaseField member
            // exactly; Enum.Parse throws otherwise.
            var propertyName = _visitedControlList.First().GetType().Name;
            return (RequestFormDatabaseField)Enum.Parse(typeof(RequestFormDatabaseField), propertyName);
        }
    }
}
