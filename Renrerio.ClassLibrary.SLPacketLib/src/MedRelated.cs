/*
 * Plain data holders: one carries a medication's name, dose and directions, the other a referral's
 * speciality and name.
 */
namespace Renrerio.ClassLibrary.SLPacketLib {

    public class MedicationTheraphy {
        public string Name { get; set; }
        public string Dose { get; set; }
        public string Directions { get; set; }
    }

    public class Referral {
        public string Speciality { get; set; }
        public string Name { get; set; }
    }
}
