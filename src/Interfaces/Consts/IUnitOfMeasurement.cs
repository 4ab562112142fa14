/*
 * Exposes each measurement unit the app offers as a get-only MeasureUnit property, grouped by
 * blank lines into lengths, areas, volumes, masses, temperatures, durations, and pieces and
 * percent. Get takes an integer id and returns the matching MeasureUnit, so code that holds only a
 * number can reach a unit without switching over the properties.
 */
using ZalreTia.CommonNoninjectables.Classes;

namespace ZalreTia.Interfaces.Consts
{
	public interface IUnitOfMeasurement
	{
		MeasureUnit cm { get; }
		MeasureUnit dm { get; }
		MeasureUnit m { get; }
		MeasureUnit km { get; }
		MeasureUnit inch { get; }
		MeasureUnit foot { get; }
		MeasureUnit yard { get; }
		MeasureUnit mile { get; }

		MeasureUnit cm2 { get; }
		MeasureUnit dm2 { get; }
		MeasureUnit m2 { get; }
		MeasureUnit km2 { get; }
		MeasureUnit inch2 { get; }
		MeasureUnit ft2 { get; }
		MeasureUnit yard2 { get; }
		MeasureUnit acre { get; }

		MeasureUnit pint { get; }
		MeasureUnit gallone { get; }
		MeasureUnit inch3 { get; }
		MeasureUnit ft3 { get; }
		MeasureUnit cm3 { get; }
		MeasureUnit liter { get; }
		MeasureUnit dm3 { get; }
		MeasureUnit m3 { get; }
		MeasureUnit km3 { get; }

		MeasureUnit g { get; }
		MeasureUnit kg { get; }
		MeasureUnit t { get; }
		MeasureUnit ounce { get; }
		MeasureUnit pound { get; }

		MeasureUnit farenheit { get; }
		MeasureUnit celcius { get; }

		MeasureUnit minutes { get; }
		MeasureUnit hours { get; }
		MeasureUnit days { get; }

		MeasureUnit pieces { get; }
		MeasureUnit percent { get; }

		MeasureUnit Get(int id);
	}
}
