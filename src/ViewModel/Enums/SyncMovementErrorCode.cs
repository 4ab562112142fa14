/*
 * Movement sync error codes; NotSet is the zero and default value.
 */
namespace ZalreTia.ViewModel.Enums;

public enum SyncMovementErrorCode
{
    NotSet,
    NotMarkedAsTransferred,
    DeliveryNumberIsNotUnique
}
