/*
 * Holds a beacon page's list of sensors. The collection is created once in the constructor and is
 * never replaced, so only its contents change.
 */
using Brinolor.BeaconsLib.Sensors;

namespace Brinolor.Scanner.Models.Pages
{
    public class GeneralPageVM : BeaconBasePageVM
    {
        public GeneralPageVM() : base()
        {
            AvaiableSensors = new ObservableCollectionEx<SensorBaseVM>();
        }

        public ObservableCollectionEx<SensorBaseVM> AvaiableSensors { get; private set; }
    }
}
