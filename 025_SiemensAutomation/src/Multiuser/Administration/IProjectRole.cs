namespace Siemens.Automation.Multiuser.Administration
{
   /// <summary>
   /// Represents a role containng users having access to a project.
   /// </summary>
   public interface IProjectRole : IRole
   {
      /// <summary>
      /// Gets the project having granted access to users defined in the role.
      /// </summary>
      IProject Project { get; }
   }
}
