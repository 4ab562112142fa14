/*
 * Converts measurement values between their stored form and the units the current jobsite selects
 * for display. ToDisplay and FromDisplay pick the jobsite's unit id for the kind of measurement.
 * CalculateForDisplay then divides by the factor GetCoefficient returns for that id, and
 * CalculateForStorage multiplies by it, so the two undo each other for the same unit. Each factor
 * maps a unit to a smaller base unit of its own system, such as metre to centimetre or foot to
 * inch. The jobsite model and unit ids are read on every call, so a change of jobsite units
 * applies at once.
 */
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Services;

namespace ZalreTia.FENSALIX.Helpers;

public class UnitConversionHelper : IUnitConversionHelper
{
  /// <summary>
  /// Supplies CurrentJobsiteModel, whose unit id for each kind of measurement decides every
  /// conversion. It is read on each call, not cached.
  /// </summary>
  private readonly IPersistedMemoryService _persistedMemoryService;
  /// <summary>
  /// Source of the unit ids GetCoefficient compares against and of the labels
  /// GetTemperatureUnitName reads.
  /// </summary>
  private readonly IConstService _consts;

  #region Constants

  /// <summary>
  /// Square inches per acre: 43560 ft² × 144 in² per ft² = 6272640.
  /// </summary>
  private const int acreToInch = 6272640;
  private const int daysToSeconds = 86400;
  private const int hoursToSeconds = 3600;
  private const int mintuesToSeconds = 60;
  private const int dmToCm = 10;
  private const int dm2ToCm2 = 100;
  private const int dm3ToCm3 = 1000;
  private const int footToInch = 12;
  private const int foot2ToInch2 = 144;
  private const int foot3ToInch3 = 1728;
  private const int galloneToPint = 8;
  private const int kgTog = 1000;
  private const int tTog = 1_000_000;
  private const int mToCm = 100;
  private const int m2ToCm2 = 10000;
  private const int m3ToCm3 = 1000000;
  private const int kmToCm = 100000;
  /// <summary>
  /// These two exceed the range of int, so they are long, as is the return type of GetCoefficient.
  /// </summary>
  private const long km2ToCm2 = 10000000000;
  private const long km3ToCm3 = 1000000000000000;
  private const int yardToInch = 36;
  private const int yard2ToInch2 = 1296;
  private const int mileToInch = 63360;
  private const int cmTomm = 10;
  private const int cm2Tomm2 = 100;
  private const int cm3Tomm3 = 1000;
  private const int poundToOunce = 16;

  #endregion

  public UnitConversionHelper(IPersistedMemoryService persistedMemoryService, IConstService consts)
  {
    _persistedMemoryService = persistedMemoryService;
    _consts = consts;
  }

  /// <summary>
  /// Turns a stored value into the jobsite's display unit. Other passes through unchanged, and a
  /// kind not listed here yields 0.
  /// </summary>
  public double ToDisplay(double dtoValue, TypeOfMeasurement typeOfMeasurement)
  {
    if (typeOfMeasurement is TypeOfMeasurement.Length)
    {
      return CalculateForDisplay(dtoValue, _persistedMemoryService.CurrentJobsiteModel.LengthUnitType);
    }
    else if (typeOfMeasurement is TypeOfMeasurement.Volume)
    {
      return CalculateForDisplay(dtoValue, _persistedMemoryService.CurrentJobsiteModel.VolumeUnitType);
    }
    else if (typeOfMeasurement is TypeOfMeasurement.Area)
    {
      return CalculateForDisplay(dtoValue, _persistedMemoryService.CurrentJobsiteModel.AreaUnitType);
    }
    else if (typeOfMeasurement is TypeOfMeasurement.Weight)
    {
      return CalculateForDisplay(dtoValue, _persistedMemoryService.CurrentJobsiteModel.WeightUnitType);
    }
    else if (typeOfMeasurement is TypeOfMeasurement.Temperature)
    {
      return CalculateForDisplay(dtoValue, _persistedMemoryService.CurrentJobsiteModel.TemperatureUnitType);
    }
    else if (typeOfMeasurement is TypeOfMeasurement.Other)
    {
      return dtoValue;
    }
    else
    {
      return 0;
    }
  }

  /// <summary>
  /// Turns a value entered in the jobsite's unit back into stored form, with the same rules for
  /// Other and unlisted kinds as ToDisplay.
  /// </summary>
  public double FromDisplay(double dtoValue, TypeOfMeasurement typeOfMeasurement)
  {
    if (typeOfMeasurement is TypeOfMeasurement.Length)
    {
      return CalculateForStorage(dtoValue, _persistedMemoryService.CurrentJobsiteModel.LengthUnitType);
    }
    else if (typeOfMeasurement is TypeOfMeasurement.Volume)
    {
      return CalculateForStorage(dtoValue, _persistedMemoryService.CurrentJobsiteModel.VolumeUnitType);
    }
    else if (typeOfMeasurement is TypeOfMeasurement.Area)
    {
      return CalculateForStorage(dtoValue, _persistedMemoryService.CurrentJobsiteModel.AreaUnitType);
    }
    else if (typeOfMeasurement is TypeOfMeasurement.Weight)
    {
      return CalculateForStorage(dtoValue, _persistedMemoryService.CurrentJobsiteModel.WeightUnitType);
    }
    else if (typeOfMeasurement is TypeOfMeasurement.Temperature)
    {
      return CalculateForStorage(dtoValue, _persistedMemoryService.CurrentJobsiteModel.TemperatureUnitType);
    }
    else if (typeOfMeasurement is TypeOfMeasurement.Other)
    {
      return dtoValue;
    }
    else
    {
      return 0;
    }
  }

  /// <summary>
  /// Returns the first letter of the unit's label in upper case, or a space when no unit id is
  /// given. An empty label would make the [0] index throw.
  /// </summary>
  public char GetTemperatureUnitName(int? jobsiteConfigurationUnitIntValue)
  {
    if (jobsiteConfigurationUnitIntValue != null)
    {
      return _consts.UnitOfMeasurement.Get(jobsiteConfigurationUnitIntValue.Value).Label.ToUpper()[0];
    }

    return ' ';
  }

  #region Private Methods

  /// <summary>
  /// Divides by the unit's factor: 250 stored with metre selected gives 250 / 100 = 2.5. A null
  /// unit id yields 0, not the raw value.
  /// </summary>
  private double CalculateForDisplay(double dtoValue, int? intUnitType)
  {
    if (intUnitType != null)
    {
      return dtoValue / GetCoefficient(intUnitType.Value);
    }
    else
    {
      return 0;
    }
  }

  /// <summary>
  /// Multiplies by the unit's factor, so 2.5 entered in metres is stored as 250. A null unit id
  /// yields 0.
  /// </summary>
  private double CalculateForStorage(double dtoValue, int? intUnitType)
  {
    if (intUnitType != null)
    {
      return dtoValue * GetCoefficient(intUnitType.Value);
    }
    else
    {
      return 0;
    }
  }

  /// <summary>
  /// Maps a unit id to how many base units of its system it holds, using the first match in this
  /// chain. Base units and units without a factor, such as liter, percent and pieces, return 1, and
  /// an id that matches none returns 0.
  /// </summary>
  private long GetCoefficient(int unitOfMeasurement)
  {
    if (unitOfMeasurement == _consts.UnitOfMeasurement.acre.Id) { return acreToInch; }
    // Temperature units return 1, so Celsius and Fahrenheit values pass through unscaled and with
    // no offset.
    if (unitOfMeasurement == _consts.UnitOfMeasurement.celcius.Id) { return 1; }
    if (unitOfMeasurement == _consts.UnitOfMeasurement.cm.Id) { return 1; }
    if (unitOfMeasurement == _consts.UnitOfMeasurement.cm2.Id) { return 1; }
    if (unitOfMeasurement == _consts.UnitOfMeasurement.cm3.Id) { return 1; }
    // Time units convert to seconds: 2 hours is stored as 7200.
    if (unitOfMeasurement == _consts.UnitOfMeasurement.days.Id) { return daysToSeconds; }
    if (unitOfMeasurement == _consts.UnitOfMeasurement.dm.Id) { return dmToCm; }
    if (unitOfMeasurement == _consts.UnitOfMeasurement.dm2.Id) { return dm2ToCm2; }
    if (unitOfMeasurement == _consts.UnitOfMeasurement.dm3.Id) { return dm3ToCm3; }
    if (unitOfMeasurement == _consts.UnitOfMeasurement.farenheit.Id) { return 1; }
    if (unitOfMeasurement == _consts.UnitOfMeasurement.foot.Id) { return footToInch; }
    if (unitOfMeasurement == _consts.UnitOfMeasurement.ft2.Id) { return foot2ToInch2; }
    if (unitOfMeasurement == _consts.UnitOfMeasurement.ft3.Id) { return foot3ToInch3; }
    if (unitOfMeasurement == _consts.UnitOfMeasurement.g.Id) { return 1; }
    // Gallons are stored as pints, 8 per gallon.
    if (unitOfMeasurement == _consts.UnitOfMeasurement.gallone.Id) { return galloneToPint; }
    if (unitOfMeasurement == _consts.UnitOfMeasurement.hours.Id) { return hoursToSeconds; }
    if (unitOfMeasurement == _consts.UnitOfMeasurement.inch.Id) { return 1; }
    if (unitOfMeasurement == _consts.UnitOfMeasurement.inch2.Id) { return 1; }
    if (unitOfMeasurement == _consts.UnitOfMeasurement.inch3.Id) { return 1; }
    // Weight is stored in grams for metric units and in ounces for imperial ones: 2 t becomes
    // 2000000 and 3 lb becomes 48.
    if (unitOfMeasurement == _consts.UnitOfMeasurement.kg.Id) { return kgTog; }
    if (unitOfMeasurement == _consts.UnitOfMeasurement.km.Id) { return kmToCm; }
    if (unitOfMeasurement == _consts.UnitOfMeasurement.km2.Id) { return km2ToCm2; }
    if (unitOfMeasurement == _consts.UnitOfMeasurement.km3.Id) { return km3ToCm3; }
    if (unitOfMeasurement == _consts.UnitOfMeasurement.liter.Id) { return 1; }
    if (unitOfMeasurement == _consts.UnitOfMeasurement.m.Id) { return mToCm; }
    if (unitOfMeasurement == _consts.UnitOfMeasurement.m2.Id) { return m2ToCm2; }
    if (unitOfMeasurement == _consts.UnitOfMeasurement.m3.Id) { return m3ToCm3; }
    if (unitOfMeasurement == _consts.UnitOfMeasurement.mile.Id) { return mileToInch; }
    if (unitOfMeasurement == _consts.UnitOfMeasurement.minutes.Id) { return mintuesToSeconds; }
    if (unitOfMeasurement == _consts.UnitOfMeasurement.ounce.Id) { return 1; }
    if (unitOfMeasurement == _consts.UnitOfMeasurement.pint.Id) { return 1; }
    if (unitOfMeasurement == _consts.UnitOfMeasurement.pound.Id) { return poundToOunce; }
    if (unitOfMeasurement == _consts.UnitOfMeasurement.t.Id) { return tTog; }
    if (unitOfMeasurement == _consts.UnitOfMeasurement.yard.Id) { return yardToInch; }
    if (unitOfMeasurement == _consts.UnitOfMeasurement.yard2.Id) { return yard2ToInch2; }
    if (unitOfMeasurement == _consts.UnitOfMeasurement.percent.Id) { return 1; }
    if (unitOfMeasurement == _consts.UnitOfMeasurement.pieces.Id) { return 1; }

    return 0;
  }

  #endregion
}
