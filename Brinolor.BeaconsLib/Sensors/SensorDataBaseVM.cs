/*
 * Base for dated sensor readings: the constructor sets the date through the Date property, and
 * ToString prints only the date, while the item classes print the date followed by their value.
 */
namespace Brinolor.BeaconsLib.Sensors
{
    public abstract class SensorDataBaseVM : BaseViewModel
    {
        private System.DateTime mDate;
        public SensorDataBaseVM(System.DateTime t_Date)
        {
            this.Date = t_Date;
        }
        public System.DateTime Date
        {
            get
            {
                return this.mDate;
            }
            set
            {
                this.Set<System.DateTime>(() => this.Date, ref this.mDate, value);
            }
        }
        public override string ToString()
        {
            return this.Date.ToString();
        }
    }
}
