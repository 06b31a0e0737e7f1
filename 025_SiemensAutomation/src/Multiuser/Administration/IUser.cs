namespace Siemens.Automation.Multiuser.Administration
{
   /// <summary>
   /// Represents a user in a Multiuser Roles Management.
   /// </summary>
   public interface IUser
   {
      /// <summary>
      /// Gets the name.
      /// </summary>
      string Name { get; }
   }
}
