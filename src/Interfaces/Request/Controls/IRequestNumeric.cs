/*
 * Numeric control holding a double value and an integer Precision. It refreshes from a NumericDto,
 * the type IAbstractNumericLogic.Update returns.
 */
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.Interfaces.Request.Logic;

namespace ZalreTia.Interfaces.Request.Controls;

public interface IRequestNumeric : IRequestControl
{
    double GetValue();
    void SetValue(double value);
    int Precision { get; set; }
    void RefreshView(NumericDto numericDto);
    void Update(IAbstractNumericLogic logic);
}
