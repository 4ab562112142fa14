/*
 * Holds app-wide state in memory: the current lem, work package, movement and inspection ids, the
 * lem mode flags, and the inspection filter panel's visibility and selected project and area.
 * Nothing is persisted, so values start as null or false and last only as long as the instance.
 * The ids can be changed only through their Set methods, while the flags can also be set through
 * their properties directly.
 */
using ZalreTia.Interfaces.Services;

namespace ZalreTia.Services.Services
{
    public class MemoryService : IMemoryService
    {
        /// <summary>
        /// These filter values are reached only through the matching Get and Set methods below.
        /// </summary>
        private bool _inspectionFilterPanelIsVisible;
        private string _inspectionFilterSelectedProjectId;
        private string _inspectionFilterSelectedAreaId;

        #region -----Public methods-----

        /// <summary>
        /// Null until SetCurrentLemId is called.
        /// </summary>
        public string CurrentLemId { get; private set; }

        public bool IsNewMode { get; set; }

        public bool IsLemReadOnlyMode { get; set; }

        public bool IsLemDirty { get; set; }

        public string CurrentWorkPackageId { get; private set; }

        public string CurrentMovementId { get; private set; }

        public string CurrentInspectionId { get; private set; }

        public void SetCurrentLemId(string value)
        {
            CurrentLemId = value;
        }

        /// <summary>
        /// Sets the same property as the public IsLemReadOnlyMode setter; the two are
        /// interchangeable.
        /// </summary>
        public void SetCurrentLemReadOnlyMod(bool value)
        {
            IsLemReadOnlyMode = value;
        }

        public void SetCurrentWorkPackageId(string value)
        {
            CurrentWorkPackageId = value;
        }

        public void SetCurrentMovementId(string value)
        {
            CurrentMovementId = value;
        }

        public void SetCurrentInspectionId(string value)
        {
            CurrentInspectionId = value;
        }

        public void SetInspectionFilterPanelIsVisible(bool isVisible)
        {
            _inspectionFilterPanelIsVisible = isVisible;
        }

        public bool GetInspectionFilterPanelIsVisible()
        {
            return _inspectionFilterPanelIsVisible;
        }

        public void SetInspectionFilterSelectedProjectId(string id)
        {
            _inspectionFilterSelectedProjectId = id;
        }

        public string GetInspectionFilterSelectedProjectId()
        {
            return _inspectionFilterSelectedProjectId;
        }

        public void SetInspectionFilterSelectedAreaId(string id)
        {
            _inspectionFilterSelectedAreaId = id;
        }

        public string GetInspectionFilterSelectedAreaId()
        {
            return _inspectionFilterSelectedAreaId;
        }

        #endregion
    }
}
