/*
 * Shows a Slider position as a TimeSpan in Time, converting both ways through an
 * ILemTimeSliderHelper from the service locator, which also fixes Maximum once at construction.
 * Moving the slider writes Time from the whole-number part of the value. Setting Time moves the
 * slider with the value handler detached, so the conversion does not feed back into Time. When a
 * drag ends, the value is floored to a whole step.
 */
using System;
using CommonServiceLocator;
using ZalreTia.Interfaces.Helpers;

namespace ZalreTia.Forms.Controls
{
    public class TimeSlider : Microsoft.Maui.Controls.Slider, IDisposable
    {
        private readonly ILemTimeSliderHelper _lemTimeSliderHelper;
        public static readonly BindableProperty TimeProperty = BindableProperty.Create(nameof(Time), typeof(TimeSpan), typeof(TimeSlider), null, propertyChanged: (bindableObject, oldvalue, newValue) => ((TimeSlider)bindableObject).OnTimeChanged(newValue));

        public TimeSlider()
        {
            _lemTimeSliderHelper = ServiceLocator.Current.GetInstance<ILemTimeSliderHelper>();

            ValueChanged         += OnSliderValueChanged;
            Maximum              =  (double) _lemTimeSliderHelper.GetCalculatedSliderMax();

            DragCompleted += TimeSlider_DragCompleted;
        }

        public TimeSpan Time
        {
            get
            {
                return (TimeSpan) GetValue(TimeProperty);
            }

            set
            {
                SetValue(TimeProperty, value);
            }
        }

        /// <summary>
        /// Detaches only the value handler; DragCompleted stays attached.
        /// </summary>
        public void Dispose()
        {
            ValueChanged -= OnSliderValueChanged;
        }

        private void OnTimeChanged(object newValue)
        {
            var interval = (TimeSpan)newValue;
            ValueChanged -= OnSliderValueChanged;
            // The time is passed as decimal hours; for example, 1 h 30 min becomes 1.5.
            Value = (double)ServiceLocator.Current.GetInstance<ILemTimeSliderHelper>().CalculateTimeForSlider((decimal)interval.TotalHours);
            ValueChanged += OnSliderValueChanged;
        }

        private void OnSliderValueChanged(object sender, ValueChangedEventArgs e)
        {
            // The cast truncates, so a slider value of 3.7 converts as step 3.
            Time = _lemTimeSliderHelper.CalculateTime((int)e.NewValue);
        }

        private void TimeSlider_DragCompleted(object sender, EventArgs e)
        {
            var currentValue = ((Microsoft.Maui.Controls.Slider)sender).Value;

            Value = Math.Floor(currentValue);
        }

    }
}
