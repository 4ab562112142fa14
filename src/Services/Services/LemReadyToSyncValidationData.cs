/*
 * Keeps an in-memory list of ready-to-sync validation results, one per lem id, where each lem
 * result owns a list of work package results. Callers add a lem first and then its work packages,
 * and can look up, remove or replace the whole list. Work package lookups find the owning lem by
 * scanning every lem's list. Every public method except LemResultExist wraps its work in the
 * logger manager's Start and End calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalreTia.CommonNoninjectables.SyncResult;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;

namespace ZalreTia.Services.Services
{
    public class LemReadyToSyncValidationData : ILemReadyToSyncValidationData
    {
        private readonly ILoggerManager _loggerManager;

        public LemReadyToSyncValidationData(ILoggerManager loggerManager)
        {
            _loggerManager = loggerManager;

            // Starts empty so that lookups and adds work before SetResult is ever called.
            Result = [];
        }
        public List<LemReadyToSyncValidationResult> Result { get; private set; }
        public void SetResult(List<LemReadyToSyncValidationResult> result)
        {
            _loggerManager.Start();
            
            // Stores the caller's list reference, so later adds and removals here also change that
            // list.
            Result = result;

            _loggerManager.End("9566593");
        }

        public LemReadyToSyncValidationResult? GetResultByLemId(string lemId)
        {
            _loggerManager.Start();
            
            // Returns null when no lem matches. It throws if two lems share the id, which
            // AddNewLem's duplicate check prevents.
            var result = Result.SingleOrDefault(x => x.LemId == lemId);
            
            _loggerManager.End("3893416");

            return result;
        }

        public WorkPackageReadyToSyncValidationResult? GetResultByWorkPackageId(string workPackageId)
        {
            _loggerManager.Start();
            
            // Throws rather than returning null when no lem holds this work package id, because
            // GetLemResultBy uses Single.
            var result = GetLemResultBy(workPackageId).WorkPackageReadyToSyncValidationResults.SingleOrDefault(x => x.WorkPackageId == workPackageId);
            
            _loggerManager.End("3893416");
            
            return result;
        }

        public void AddNewLem(string lemId)
        {
            _loggerManager.Start();
            
            // Rejects a second entry for the same lem id, which keeps the Single lookups on lem id
            // from throwing.
            if (Result.Any(x => x.LemId == lemId))
            {
                throw new ApplicationException("LemReadyToSyncValidationResult already exist");
            }

            Result.Add(new LemReadyToSyncValidationResult(lemId));

            _loggerManager.End("4492271");
        }

        public void AddNewWorkPackage(string lemId, string workPackageId)
        {
            _loggerManager.Start();
            
            var newWorkPackageResult = new WorkPackageReadyToSyncValidationResult(workPackageId);
            
            // Single throws unless AddNewLem was called for this lem id first.
            var lemResult = Result.Single(x => x.LemId == lemId);

            // The duplicate check covers only this lem. If the same work package id is added under
            // two lems, GetLemResultBy throws later.
            if (lemResult.WorkPackageReadyToSyncValidationResults.Any(x => x.WorkPackageId == newWorkPackageResult.WorkPackageId))
            {
                throw new ApplicationException("WorkPackageReadyToSyncValidationResult already exist");
            }

            lemResult.WorkPackageReadyToSyncValidationResults.Add(newWorkPackageResult);

            _loggerManager.End("9282261");
        }

        public void RemoveWorkPackage(string workPackageId)
        {
            _loggerManager.Start();
            
            var lem = GetLemResultBy(workPackageId);

            var workPackageResult = lem.WorkPackageReadyToSyncValidationResults.Single(x => x.WorkPackageId == workPackageId);
            
            lem.WorkPackageReadyToSyncValidationResults.Remove(workPackageResult);

            _loggerManager.End("0041031");
        }

        public bool LemResultExist(string workPackageId)
        {
            // Checks whether any lem holds this work package id. Callers can test this before
            // calling the lookups that throw.
            return Result.Any(x => x.WorkPackageReadyToSyncValidationResults.Any(y => y.WorkPackageId == workPackageId));
        }

        private LemReadyToSyncValidationResult GetLemResultBy(string workPackageId)
        {
            // Throws when no lem, or more than one lem, contains the work package id.
            return Result.Single(x => x.WorkPackageReadyToSyncValidationResults.Any(y => y.WorkPackageId == workPackageId));
        }
    }
}
