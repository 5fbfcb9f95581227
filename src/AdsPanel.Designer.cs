namespace AdsPanel
{
    partial class AdsPanel
    {

    }
}
