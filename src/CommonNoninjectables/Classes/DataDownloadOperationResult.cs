/*
 * Extends OperationResult with the time a data download finished; its implicit parameterless
 * constructor runs the base one, so Success starts true.
 */
using System;

namespace ZalreTia.CommonNoninjectables.Classes
{
    public class DataDownloadOperationResult : OperationResult
    {
        public DateTime OperationFinishDateTime { get; set; }
    }
}
