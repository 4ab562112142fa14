/*
 * Holds one row of the movement list, filled in by CreateViewModel. It carries the two location
 * labels, the raw date string that the list parses to group rows by day, the type id with one flag
 * per type, and the harmed state with its codes. IsNotHarmed is computed as the inverse of
 * IsHarmed.
 */
using System.Collections.Generic;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.ViewModel.Common;

namespace ZalreTia.ViewModel.Movement.MovementListPage;

public class MovementViewModel : PairViewModel
{
    public string LeftLabel { get; set; }
    public string RightLabel { get; set; }
    public string MovementType { get; set; }
    public string Date { get; set; }
    public bool IsReadOnly { get; set; }
    public bool IsHarmed { get; set; }
    public List<HarmedCode> HarmedCodes { get; set; }
    public bool IsNotHarmed => !IsHarmed;
    public bool IsDelivery { get; set; }
    public bool IsReturn { get; set; }
    public bool IsTransfer { get; set; }
    public bool IsInflow { get; set; }
    public bool IsOutflow { get; set; }
    public bool IsReadyToSync { get; set; }
    
    public bool IsLinkedWithWorkPackage { get; set; }
}
