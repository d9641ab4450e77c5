/*
 * Describes a project's process as a tree: a ProjectProcess holds a list of Steps, each Step holds
 * StepActions and target roles, and each action lists included and excluded environments using the
 * data-layer Environment type.
 */
using System.Collections.Generic;

namespace prireNo.Models.Process
{
    public class ProjectProcess
    {
        public int Id { get; set; }
        public int ProjectId { get; set; }
        /// <summary>
        /// Steps, StepActions and TargetRoles have no initializer, so they stay null until
        /// assigned.
        /// </summary>
        public List<Step> Steps { get; set; }
    }

    public class Step
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string PackageRequirement { get; set; }
        public string RunCondition { get; set; }
        public string StartTrigger { get; set; }
        public List<StepAction> StepActions { get; set; }
        public List<TargetRole> TargetRoles { get; set; }
    }

    public class StepAction
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string ActionType { get; set; }
        public object Notes { get; set; }
        public bool IsDisabled { get; set; }
        public bool IsRequired { get; set; }
        public List<Data.Models.Environment> Environments { get; set; }
        public List<Data.Models.Environment> ExcludedEnvironments { get; set; }
        public string RunCondition { get; set; }
        public ActionProperties Properties { get; set; }
    }
}
