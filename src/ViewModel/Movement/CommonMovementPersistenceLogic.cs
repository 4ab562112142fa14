/*
 * Loads the movement being worked on and reports whether it is new, linked to a work package and
 * has articles. Init must run before any property or GetInvokeSource is read. It resolves the
 * current work package, then finds the movement either through that package or as the data
 * service's current movement, and fills the article list. When a work package is current, the data
 * service's current id is reset to that package's movement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Managers;
using ZalreTia.ViewModel.Enums;
using ZalreTia.ViewModel.Interfaces.Movement.Logic;
using ZalreTia.CommonNoninjectables.Models;

namespace ZalreTia.ViewModel.Movement
{
    public class CommonMovementPersistenceLogic : ICommonMovementPersistenceLogic
    {
        #region Fields
        protected LemModel _lemModel;
        /// <summary>
        /// Set in Init from the current work package or, when none is current, from the movement's
        /// own WorkPackageId; IsLinkedToWorkPackage and GetInvokeSource depend on it.
        /// </summary>
        protected WorkPackageModel _workPackageModel;

        private List<ArticlesOfMovementModel> _articleModelList;

        private readonly IMovementDataService _movementDataService;
        private readonly IWorkPackageManager _workPackageManager;
        private readonly ILemManager _lemManager;
        private readonly IArticlesOfMovementDataService _articlesOfMovementDataService;
        #endregion Fields

        #region Constructor
        public CommonMovementPersistenceLogic(IMovementDataService movementDataService, IWorkPackageManager workPackageManager, IAppDataContainer data, ILemManager lemManager, IArticlesOfMovementDataService articlesOfMovementDataService)
        {
            _movementDataService = movementDataService;
            _workPackageManager = workPackageManager;
            _lemManager = lemManager;
            _articlesOfMovementDataService = articlesOfMovementDataService;
        }
        #endregion Constructor

        #region Methods Public

        public async Task Init()
        {
            _lemModel = await _lemManager.GetCurrent();
            _workPackageModel = await _workPackageManager.GetCurrent();

            MovementModel model;
            if (_workPackageModel != null)
            {
                model = await _movementDataService.GetByWorkpackageId(_workPackageModel.Id);
                // Overwrites the data service's current id, setting it to null when the package
                // has no movement yet.
                _movementDataService.SetCurrentId(model?.Id);
            }
            else
            {
                model = await _movementDataService.GetCurrent();

                // Only a movement that names a work package pulls that package in; otherwise
                // _workPackageModel stays null.
                if (model != null && !string.IsNullOrEmpty(model.WorkPackageId))
                {
                    _workPackageModel = await _workPackageManager.Get(model.WorkPackageId);
                }                
            }

            if (model != null)
            {
                IsNew = false;
                MovementModel = model;
                _articleModelList = await _articlesOfMovementDataService.GetAll(model.Id);
            }
            else
            {
                // With no movement found, a blank model and an empty article list are used, so
                // IsAnyArticleAssign returns false rather than reading a null list.
                IsNew = true;
                MovementModel = new MovementModel();
                _articleModelList = new List<ArticlesOfMovementModel>();
            }
        }

        #endregion Methods Public

        #region Properties Public

        public MovementModel MovementModel { get; private set; }
        /// <summary>
        /// True only when a package was loaded and its Id is non-null.
        /// </summary>
        public bool IsLinkedToWorkPackage => _workPackageModel?.Id != null;
        public bool IsLocalOnly => MovementModel.IsLocalOnly;
        public bool IsNew { get; private set; }
        public bool IsAnyArticleAssign => _articleModelList.Any();

        #endregion Properties Public

        /// <summary>
        /// Returns Workpackage when a package was resolved or the movement carries a WorkPackageId,
        /// and List otherwise, including when MovementModel is still null.
        /// </summary>
        public MovementInvokeSource GetInvokeSource()
        {
            if (_workPackageModel != null)
            {
                return MovementInvokeSource.Workpackage;
            }

            if (MovementModel != null && !string.IsNullOrEmpty(MovementModel.WorkPackageId))
            {
                return MovementInvokeSource.Workpackage;
            }

            return MovementInvokeSource.List;
        }
    }
}
