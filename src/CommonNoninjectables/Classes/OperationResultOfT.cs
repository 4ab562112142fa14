using ZalreTia.CommonNoninjectables.Enums;

namespace ZalreTia.CommonNoninjectables.Classes
{
    /// <summary>
    /// Operation result that carries the value of a successful call.
    /// </summary>
    public class OperationResult<T> : OperationResult
    {
        public T Value { get; }

        public OperationResult(T value)
        {
            Value = value;
        }

        public OperationResult(Exception exception, ErrorCode errorCode) : base(exception, errorCode)
        {
        }
    }

    /// <summary>
    /// Operation result that carries the value of a successful call returning a value type.
    /// </summary>
    public class OperationResultStruct<T> : OperationResult
    {
        public T Value { get; }

        public OperationResultStruct(T value)
        {
            Value = value;
        }

        public OperationResultStruct(Exception exception, ErrorCode errorCode) : base(exception, errorCode)
        {
        }
    }
}
