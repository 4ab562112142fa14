/*
 * Delivery and return date control: enabled state and a non-nullable date from page state, plus
 * SetDateRange, which returns nothing and works through side effects.
 */
using ZalreTia.ViewModel.Movement.DeliveryAndReturnMovementCommon;
using System;

namespace ZalreTia.ViewModel.Interfaces.Movement.Logic.DeliveryAndReturn;

public interface IDateControlViewLogic
{
    bool GetControlIsEnabled(DeliveryAndReturnMovementPageState pageState);
    DateTime GetControlValue(DeliveryAndReturnMovementPageState pageState);
    void SetDateRange(DeliveryAndReturnMovementPageState pageState);
}
