using PoolMath.Data;
using Xamarin.Forms;

namespace CydeBex
{
    /// <summary>
    /// Picks the timeline card template by log type. A log of any other type (a weather log) gets
    /// the note card, which shows its time and weather.
    /// </summary>
    public class LogTemplateSelector : DataTemplateSelector
    {
        public DataTemplate TestLogTemplate { get; set; }
        public DataTemplate NoteLogTemplate { get; set; }
        public DataTemplate PumpScheduleChangeLogTemplate { get; set; }
        public DataTemplate ChemicalLogTemplate { get; set; }
        public DataTemplate MaintenanceLogTemplate { get; set; }
        public DataTemplate CostLogTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            switch (item)
            {
                case TestLog _:
                    return TestLogTemplate;
                case ChemicalLog _:
                    return ChemicalLogTemplate;
                case MaintenanceLog _:
                    return MaintenanceLogTemplate;
                case PumpScheduleChangeLog _:
                    return PumpScheduleChangeLogTemplate;
                case CostLog _:
                    return CostLogTemplate;
                default:
                    return NoteLogTemplate;
            }
        }
    }
}
