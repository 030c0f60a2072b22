namespace IXVEVO.PowerManagerBridge
{
    /// <summary>
    /// App class.
    /// </summary>
    public partial class App : System.Windows.Application
    {
    }
}
