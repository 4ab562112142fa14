/*
 * Adds a BarcodeCommand ICommand to the base request control contract.
 */
using System.Windows.Input;

namespace ZalreTia.Interfaces.Request.Controls;

public interface IRequestBarCodeControl : IRequestControl
{
    ICommand BarcodeCommand { get; }
}
