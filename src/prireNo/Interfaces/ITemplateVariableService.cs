namespace prireNo.Interfaces
{
    /// <summary>
    /// Both methods draw on the same context. The script variant also returns the standard
    /// variables, so a script can read them from its environment as well as from the substituted
    /// text.
    /// </summary>
    public interface ITemplateVariableService
    {
        /// <summary>
        /// Substitutes variables in a template string with actual values
        /// </summary>
        /// <param name="template">The template string containing variables</param>
        /// <param name="context">Context containing all available variables</param>
        /// <returns>Template string with variables replaced by actual values</returns>
        string SubstituteVariables(string template, Models.TemplateVariableContext context);
        
        /// <summary>
        /// Substitutes variables in a script template with actual values and also returns
        /// the standard variables for use as environment variables in scripts.
        /// </summary>
        /// <param name="template">The script template string containing variables</param>
        /// <param name="context">Context containing all available variables</param>
        /// <returns>Tuple containing the processed script and a dictionary of standard variables to be set as environment variables</returns>
        (string processedScript, Dictionary<string, string> standardVariablesForScripts) SubstituteVariablesForScript(string template, Models.TemplateVariableContext context);
    }
}
