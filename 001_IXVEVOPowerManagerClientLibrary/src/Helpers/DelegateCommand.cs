using System;
using System.Windows.Input;

namespace IXVEVO.PowerManagerClientLibrary.Helpers
{
    /// <summary>
    /// ICommand that runs a parameterless handler. The command parameter is ignored.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        public delegate void SimpleEventHandler();

        #region Public members

        /// <summary>
        ///  To determine whether the delegate command should be enabled
        /// </summary>
        public bool IsEnabled { get; } = true;

        #endregion

        #region Public Constructors

        /// <see cref="SimpleEventHandler"/> 
        public DelegateCommand(SimpleEventHandler handler)
        {
            this.handler = handler;
        }

        #endregion

        #region Public Events

        /// <summary>
        /// An event which is invoked when CanExecute has changed
        /// </summary>
        public event EventHandler CanExecuteChanged;

        #endregion

        #region Private members

        private readonly SimpleEventHandler handler;
        #endregion

        #region Public Methods

        /// <summary>
        /// The code that will be called when the button is clicked
        /// </summary>
        void ICommand.Execute(object parameter)
        {
            // Throws NullReferenceException if the command was built with a null handler.
            this.handler();
        }

        /// <summary>
        /// Checks if the button can be pressed
        /// </summary>
        bool ICommand.CanExecute(object parameter)
        {
            return IsEnabled;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// This is what the UI uses to keep track of whether the relay command can be executed
        /// </summary>
        private void OnCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion
    }
    
}
