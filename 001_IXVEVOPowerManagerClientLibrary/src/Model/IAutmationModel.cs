/*************************************************************************
* Class/File Name: IAutmationModel
* Description    : Interface for UI Automation functionality.
**************************************************************************/


namespace IXVEVO.PowerManagerClientLibrary.Model
{
    /// <summary>
    /// Implemented by models that expose identifiers and names to UI Automation.
    /// </summary>
    internal interface IAutmationModel
    { 
        string AutomationId { get; set; }

        string AutomationName { get; set; }
    }
}
