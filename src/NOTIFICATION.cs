/*
 * Lists three notification providers by the names APPCENTER, FCM and GCM.
 */
namespace meltetix
{

    public enum NOTIFICATION { APPCENTER, FCM, GCM }
}
