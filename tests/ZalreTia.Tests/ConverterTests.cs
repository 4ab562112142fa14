/*
 * Checks the page converters through real MAUI bindings on controls, so each conversion runs as it
 * does on screen, using the shared app services. Tests that change shared state, such as the
 * current jobsite or Application.Current, restore it in finally, so later tests in the collection
 * see the original.
 */
using Microsoft.Maui.Graphics;
using Telerik.Maui.Controls;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Forms.Converters;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.Requests.RequestListPage;
using static ZalreTia.Tests.AppFixture;

namespace ZalreTia.Tests;

/// <summary>
/// The converters whose rules the pages show, bound as the pages bind them, on the app's services.
/// </summary>
[Collection(nameof(AppCollection))]
public class ConverterTests
{
    /// <summary>
    /// StandardTime is typed as object so that decimals, TimeSpans and strings can all be fed to
    /// TimeConverter through one binding.
    /// </summary>
    private sealed class Row
    {
        public object StandardTime { get; set; }
        public double Length { get; set; }
    }

    [Fact]
    public void TimeConverterShowsDecimalHoursAsHoursAndMinutes()
    {
        // As WorkPackageHoursPage: Text="{Binding StandardTime, Converter={StaticResource TimeConverter}}".
        var hour = Get<ITranslationService>().GetText("group:Mobile_TimeRecording;key:HourSymbol_h");
        // Builds a fresh label for each value and reads back its Text, so each assertion sees
        // exactly one conversion.
        string Shown(object standardTime)
        {
            var label = new Label { BindingContext = new Row { StandardTime = standardTime } };
            label.SetBinding(Label.TextProperty, new Binding("StandardTime", converter: new TimeConverter()));
            return label.Text;
        }

        // Decimal hours are split into two-digit hours and minutes: 7.5 gives 07 and 30, 0.75
        // gives 00 and 45, and 12 gives 12 and 00.
        Assert.Equal($"07{hour} 30'", Shown(7.5m));
        Assert.Equal($"00{hour} 45'", Shown(0.75m));
        Assert.Equal($"12{hour} 00'", Shown(12m));
        // A TimeSpan is shown without the trailing minute mark that decimal input gets. A value of
        // any other type gives an empty text.
        Assert.Equal($"02{hour} 15", Shown(new TimeSpan(2, 15, 0)));
        Assert.Equal("", Shown("not hours"));
        // ConvertBack parses the shown text back into decimal hours, the reverse of the first
        // case.
        Assert.Equal(7.5, new TimeConverter().ConvertBack($"07{hour} 30'", typeof(double), null, System.Globalization.CultureInfo.InvariantCulture));
    }

    [Fact]
    public void MeasureUnitConverterShowsStoredValuesInTheJobsitesUnit()
    {
        var memory = Get<IPersistedMemoryService>();
        var units = Get<IConstService>().UnitOfMeasurement;
        var jobsite = memory.CurrentJobsiteModel;
        // The current jobsite is swapped for one measured in metres and is put back in finally.
        memory.CurrentJobsiteModel = new JobsiteModel { LengthUnitType = units.m.Id };
        try
        {
            // A numeric field bound two ways through the converter, its MeasureUnit a length.
            var row = new Row { Length = 250 };
            var input = new RadNumericInput { BindingContext = row };
            input.SetBinding(RadNumericInput.ValueProperty, new Binding("Length", BindingMode.TwoWay, new MeasureUnitConverter { MeasureUnit = units.m.Id }));

            // With both the jobsite and the converter in metres, a stored 250 shows as 2.5, and
            // typing 3 stores 300: a factor of 100 each way.
            Assert.Equal(2.5, input.Value);
            input.Value = 3;
            Assert.Equal(300, row.Length);

            // A converter without a unit passes the value through.
            var plain = new RadNumericInput { BindingContext = row };
            plain.SetBinding(RadNumericInput.ValueProperty, new Binding("Length", BindingMode.TwoWay, new MeasureUnitConverter()));
            Assert.Equal(300, plain.Value);
        }
        finally
        {
            memory.CurrentJobsiteModel = jobsite;
        }
    }

    [Fact]
    public void RequestStatusColorConverterColoursARequestRowByItsStatus()
    {
        // As RequestListPage: each row's Frame BackgroundColor="{Binding Converter={StaticResource cnvStatusColor}}",
        // with the colours App.xaml gives.
        var current = Application.Current;
        // A bare Application carries only the colour keys the converter looks up, each a different
        // colour, so every status maps to one that can be told apart.
        var app = new Application();
        app.Resources.Add("white", Colors.White);
        app.Resources.Add("darkRed", Colors.Red);
        app.Resources.Add("darkYellow", Colors.Gold);
        app.Resources.Add("darkGreen", Colors.Green);
        app.Resources.Add("gray", Colors.Gray);
        Application.Current = app;
        try
        {
            var status = Get<IConstService>().RequestStatus;
            Color Shown(RequestListItemViewModel row)
            {
                var frame = new Frame { BindingContext = row };
                // The binding path "." hands the whole row to the converter, so it can read both
                // Status and IsHarmed.
                frame.SetBinding(VisualElement.BackgroundColorProperty, new Binding(".", converter: new RequestStatusColorConverter()));
                return frame.BackgroundColor;
            }

            // New and RequisitionCreated share gray, and ForRework and ForApproval share gold.
            Assert.Equal(Colors.Gray, Shown(new RequestListItemViewModel { Status = status.New }));
            Assert.Equal(Colors.Gold, Shown(new RequestListItemViewModel { Status = status.ForRework }));
            Assert.Equal(Colors.Gold, Shown(new RequestListItemViewModel { Status = status.ForApproval }));
            Assert.Equal(Colors.Red, Shown(new RequestListItemViewModel { Status = status.Rejected }));
            Assert.Equal(Colors.Green, Shown(new RequestListItemViewModel { Status = status.Approved }));
            Assert.Equal(Colors.Gray, Shown(new RequestListItemViewModel { Status = status.RequisitionCreated }));
            // IsHarmed overrides the status, so a harmed rejected row is white rather than red.
            Assert.Equal(Colors.White, Shown(new RequestListItemViewModel { Status = status.Rejected, IsHarmed = true }));
        }
        finally
        {
            Application.Current = current;
        }
    }
}
