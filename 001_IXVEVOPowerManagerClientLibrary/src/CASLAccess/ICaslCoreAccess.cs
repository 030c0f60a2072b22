using System.Linq;

namespace IXVEVO.PowerManagerClientLibrary.CASLAccess
{
    /// <summary>
    /// GUI helper interface to provide communication with CASL core.
    /// </summary>
    internal interface ICaslCoreAccess
    {
        /// <summary>
        /// Get method that passes command string to GUI helper.
        /// </summary>
        /// <typeparam name="T">Generic type to specify requested type parameter.</typeparam>
        /// <param name="command">Command string for GUI helper.</param>
        /// <returns>Specified type result from GUI helper.</returns>
        T GetCaslCore<T>(string command);

        /// <summary>
        /// Set method that passes command string to GUI helper.
        /// </summary>
        /// <typeparam name="T">Generic type to specify result type parameter.</typeparam>
        /// <param name="command">Command string for GUI helper.</param>
        /// <param name="parm">Generic type parameter to specify parameter type.</param>
        void SetCaslCore<T>(string command, T parm);

        /// <summary>
        /// Execute method that passes command string to GUI helper.
        /// </summary>
        /// <typeparam name="T">Generic type to specify result type parameter.</typeparam>
        /// <param name="command">Command string for GUI helper.</param>
        /// <param name="parm">Generic type parameter to specify parameter type.</param>
        void ExecuteCaslCore<T>(string command, T parm);
    }
}
