using System.Collections.Generic;

namespace WpfChartControl
{
    /// <summary>
    /// A quantity of the chart file that a box offers: its name, its values (one per record time) and
    /// its axis title with the unit.
    /// </summary>
    public class PhysicalQuantity
    {
        public string Description { get; private set; }
        public List<double> Values { get; private set; }
        public string Unit { get; private set; }

        public PhysicalQuantity(string description, List<double> values, string unit)
        {
            Description = description;
            Values = values;
            Unit = unit;
        }
    }
}
