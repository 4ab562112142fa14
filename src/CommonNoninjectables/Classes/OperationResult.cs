/*
 * Reports how an operation ended. The parameterless constructor marks success, and every other
 * constructor marks failure with an error code or, in the obsolete forms, a message key, plus
 * optional message arguments, an exception and a failure reason. All setters except Success are
 * protected, so only subclasses can change the details after construction. Success stays publicly
 * settable.
 */
using System;
using ZalreTia.CommonNoninjectables.Enums;

namespace ZalreTia.CommonNoninjectables.Classes
{
    public class OperationResult
    {
        public bool Success { get; set; }
        [Obsolete]
        public OperationResultFailureReason FailureReason { get; protected set; }
        [Obsolete]
        public string MessageKey { get; protected set; }
        public ErrorCode ErrorCode { get; protected set; }
        public object[] MessageArgs { get; protected set; }
        public Exception Exception { get; protected set; }

        public OperationResult()
        {
            Success = true;
        }

        /// <summary>
        /// Copies another result's failure details but always sets Success to false, even when the
        /// source succeeded. MessageKey is not copied, so a key-based source loses its key, and a
        /// null argument throws NullReferenceException.
        /// </summary>
        public OperationResult(OperationResult result) 
        {
            ErrorCode = result.ErrorCode;
            MessageArgs = result.MessageArgs;
            FailureReason = result.FailureReason;
            Exception = result.Exception;
            Success = false;
        }
        
        [Obsolete]
        public OperationResult(string messageKey, object[] messageArgs = null, OperationResultFailureReason resultFailureReason = OperationResultFailureReason.NotSet)
        {
            Success = false;
            MessageKey = messageKey;
            MessageArgs = messageArgs;
            FailureReason = resultFailureReason;
        }
        
        /// <summary>
        /// The non-obsolete failure constructor: given only an ErrorCode, MessageArgs stays null
        /// and FailureReason is NotSet.
        /// </summary>
        public OperationResult(ErrorCode errorCode, object[] messageArgs = null, OperationResultFailureReason resultFailureReason = OperationResultFailureReason.NotSet)
        {
            Success = false;
            ErrorCode = errorCode;
            MessageArgs = messageArgs;
            FailureReason = resultFailureReason;
        }

        [Obsolete]
        public OperationResult(Exception exception, string messageKey, object[] messageArgs = null, OperationResultFailureReason resultFailureReason = OperationResultFailureReason.NotSet)
        {
            Success = false;
            MessageKey = messageKey;
            MessageArgs = messageArgs;
            Exception = exception;
            FailureReason = resultFailureReason;
        }
        
        /// <summary>
        /// Like the ErrorCode constructor but also keeps the exception; MessageKey stays null in
        /// both.
        /// </summary>
        public OperationResult(Exception exception, ErrorCode errorCode, object[] messageArgs = null, OperationResultFailureReason resultFailureReason = OperationResultFailureReason.NotSet)
        {
            Success = false;
            ErrorCode = errorCode;
            MessageArgs = messageArgs;
            Exception = exception;
            FailureReason = resultFailureReason;
        }
    }
}
