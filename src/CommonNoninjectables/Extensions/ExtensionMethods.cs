/*
 * Stateless extension helpers for formatting numbers and dates, case-insensitive string
 * comparison, enum descriptions, sequential async loops, a repeating timer, new local ids and
 * JSON-based object comparison.
 */
namespace ZalreTia.CommonNoninjectables.Extensions
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using global::ZalreTia.CommonNoninjectables.Classes;
    using global::ZalreTia.CommonNoninjectables.Models.Base;
    using Newtonsoft.Json;

    public static class ExtensionMethods
    {
        /// <summary>
        /// "D2" pads to at least two digits: 7 gives "07", 123 stays "123", and -5 gives "-05".
        /// </summary>
        public static string WithZeroLeading(this int intValue)
        {
            return intValue.ToString("D2");
        }

        /// <summary>
        /// Hours become milliseconds: 1.5 × 3600 × 1000 = 5,400,000 ms, that is 1 h 30 min; the
        /// decimal is cast to double first.
        /// </summary>
        public static TimeSpan ToTimeSpan(this decimal hours)
        {
            return TimeSpan.FromMilliseconds((double)(hours * 3600 * 1000));
        }

        /// <summary>
        /// Runs the items one at a time, awaiting each call before the next starts; an exception
        /// ends the loop and faults the returned task.
        /// </summary>
        public static async Task ForEachAsync<T>(this IEnumerable<T> list, Func<T, Task> func)
        {
            foreach (var value in list)
            {
                await func(value);
            }
        }

        /// <summary>
        /// The returned task completes when the loop ends, and faults if the action throws.
        /// The token is checked only before each delay, so the
        /// action can still run once after cancellation.
        /// </summary>
        public static Task StartTimer(this TaskFactory taskFactory, Action action, CancellationToken cancellationToken, TimeSpan timeSpan)
        {
            // The async lambda makes StartNew return a task of a task; Unwrap lets the caller's
            // task follow the loop itself, not just its start.
            return taskFactory.StartNew(async () =>
                                        {
                                            while (!cancellationToken.IsCancellationRequested)
                                            {
                                                await Task.Delay(timeSpan);
                                                action();
                                            }
                                        }).Unwrap();
        }

        /// <summary>
        /// Ordinal, case-insensitive: "ABC" equals "abc"; two nulls compare equal, a null and a
        /// non-null do not.
        /// </summary>
        public static bool IsEqualTo(this string source, string target)
        {
            return string.Compare(source, target, StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>
        /// Looks up the member whose name matches the value, so the value must be a defined member;
        /// without a Description attribute the result is an empty string.
        /// </summary>
        public static string GetDescription(this Enum enumValue)
        {
            var type = enumValue.GetType();

            var memberInfo = type.GetMember(type.GetEnumName(enumValue));

            var descriptionAttribute = memberInfo[0].GetCustomAttributes(typeof(DescriptionAttribute), false).FirstOrDefault() as DescriptionAttribute;

            return descriptionAttribute?.Description ?? string.Empty;
        }

        /// <summary>
        /// Only the date is kept and the time is fixed at midnight: month 3 and day 5 become "03"
        /// and "05", while the year is written unpadded.
        /// </summary>
        public static string ToSqLiteDateFormat(this DateTime dateTime)
        {
            return $"{dateTime.Year}-{dateTime.Month:00}-{dateTime.Day:00} 00:00:00";
        }

        /// <summary>
        /// The receiver is not used; the id is "_" followed by HiResDateTime.UtcNowTicks, and that
        /// leading underscore is what the IsLocalOnly properties of RequestModel and
        /// WorkPackageModel test for.
        /// </summary>
        public static string CreateNewId(this BaseModel dateTime)
        {
            return "_" + HiResDateTime.UtcNowTicks;
        }

        public static bool CompareObjects(this object obj, object another)
        {
            if (ReferenceEquals(obj, another))
            {
                return true;
            }

            if (obj == null || another == null)
            {
                return false;
            }

            if (obj.GetType() != another.GetType())
            {
                return false;
            }

            // Past the reference, null and exact-type checks, equality means identical Json.NET
            // text, so members the serializer skips are not compared.
            var objStr = JsonConvert.SerializeObject(obj);
            var anotherStr = JsonConvert.SerializeObject(another);

            return objStr == anotherStr;
        }
    }
}
