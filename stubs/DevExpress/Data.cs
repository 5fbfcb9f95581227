// Stand-in for DevExpress.Data: the switch the plug-in sets before it shows pictures from other threads.
namespace DevExpress.Data
{
    public class CurrencyDataController
    {
        public static bool DisableThreadingProblemsDetection { get; set; }
    }
}
