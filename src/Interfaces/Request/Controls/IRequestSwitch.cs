/*
 * Request control whose value is a single bool read and written directly.
 */
namespace ZalreTia.Interfaces.Request.Controls;

public interface IRequestSwitch : IRequestControl
{
    bool GetValue();
    void SetValue(bool value);
}
