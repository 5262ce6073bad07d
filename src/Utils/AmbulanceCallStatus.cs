/*
 * Call statuses are numbered 1 to 9 explicitly, so no member holds zero and
 * default(AmbulanceCallStatus) is unnamed.
 */
namespace NavigationStarter.Utils
{
    public enum AmbulanceCallStatus {
        NEW = 1,
        RECIEVED = 2,
        ONTHEWAY = 3,
        INHOUSE = 4,
        ONWAYHOSPITAL = 5,
        INHOSPITAL = 6,
        DELAY = 7,
        COMPLETED = 8,
        CANCELED = 9
    }
}
