using System;
using System.Windows.Input;
using PoolMath;
using PoolMath.Data;
using Xamarin.Forms;

namespace CydeBex
{
    /// <summary>
    /// One pump run (a ScheduleSegmentsControl row, or a timeline line through
    /// PumpScheduleSegmentToStringConverter). Edits write straight into the segment.
    /// </summary>
    public class PumpScheduleSegmentViewModel : BaseViewModel
    {
        private readonly Pool pool;
        private readonly Action changed;
        private ICommand removeCommand;

        public PumpScheduleSegmentViewModel(PumpScheduleSegment segment, Pool pool, Action changed = null, Action<PumpScheduleSegmentViewModel> remove = null)
        {
            Segment = segment;
            this.pool = pool;
            this.changed = changed;
            Remove = remove;
        }

        public PumpScheduleSegment Segment { get; private set; }

        public Action<PumpScheduleSegmentViewModel> Remove { get; private set; }

        public bool UsesSwg => pool?.ChemistryType == PoolChemistryType.SWG;

        public TimeSpan StartTime
        {
            get => Segment.StartTime;
            set
            {
                if (StartTime == value) return;
                Segment.StartTime = value;
                Changed(nameof(StartTime));
            }
        }

        public TimeSpan EndTime
        {
            get => Segment.EndTime;
            set
            {
                if (EndTime == value) return;
                Segment.EndTime = value;
                Changed(nameof(EndTime));
            }
        }

        public double? SwgPercent
        {
            get => Segment.SwgPercent;
            set
            {
                if (SwgPercent == value) return;
                Segment.SwgPercent = value;
                Changed(nameof(SwgPercent));
            }
        }

        /// <summary>
        /// Pump speed in rpm; the entry gives a double, the segment keeps whole numbers.
        /// </summary>
        public double? Speed
        {
            get => Segment.Speed;
            set
            {
                if (Speed == value) return;
                Segment.Speed = value.HasValue ? (int?)value.Value : null;
                Changed(nameof(Speed));
            }
        }

        public bool Heat
        {
            get => Segment.Heat;
            set
            {
                if (Heat == value) return;
                Segment.Heat = value;
                Changed(nameof(Heat));
            }
        }

        public double? HeatTemp
        {
            get => Segment.HeatTemp;
            set
            {
                if (HeatTemp == value) return;
                Segment.HeatTemp = value;
                Changed(nameof(HeatTemp));
            }
        }

        public string HeatTempUnitText => (pool?.WaterTempUnitDefault ?? pool?.Units ?? Units.US) == Units.US ? "°F" : "°C";

        /// <summary>
        /// FC the SWG makes over this run (as PumpScheduling counts it); null unless the pool is
        /// a saltwater pool with its SWG output and volume set and the run has a cell percent.
        /// </summary>
        public double? FcPpm
        {
            get
            {
                if (!UsesSwg || !Segment.SwgPercent.HasValue || !(pool.SwgLbsPerDay > 0) || pool.Volume <= 0)
                {
                    return null;
                }

                // An end before the start runs past midnight.
                var hours = (Segment.EndTime - Segment.StartTime).TotalHours;
                if (hours < 0)
                {
                    hours += 24;
                }

                return Calculator.CalculateSwgFcPpm(pool.SwgLbsPerDay.Value, Segment.SwgPercent.Value, hours, pool.Volume, pool.PoolVolumeUnit);
            }
        }

        public ICommand RemoveCommand
        {
            get
            {
                if (removeCommand == null)
                {
                    removeCommand = new Command(() => Remove?.Invoke(this));
                }

                return removeCommand;
            }
        }

        private void Changed(string propertyName)
        {
            NotifyPropertiesChanged(propertyName, nameof(FcPpm));
            changed?.Invoke();
        }
    }
}
