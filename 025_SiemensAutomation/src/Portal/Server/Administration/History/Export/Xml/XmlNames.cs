/*
 * Keeps element and attribute names as string constants, grouped by kind in two nested classes, so
 * each name is spelled in one place.
 */
namespace Siemens.Automation.Portal.Server.Administration.History.Export.Xml
{
   static class XmlNames
   {
      /// <summary>
      /// Attribute names are camelCase.
      /// </summary>
      public static class Attributes
      {
        public const string Server = "server";
        public const string ProjectName = "projectName";
        public const string Version = "version";
        public const string Number = "number";
        public const string CreationDate = "creationDate";
        public const string CreatedBy = "createdBy";
        public const string ComputerName = "computerName";
        public const string Comment = "comment";
        public const string ObjectId = "objectId";
        public const string Name = "name";
        /// <summary>
        /// This differs from Elements.Change only by case; XML names are case-sensitive, so
        /// "change" and "Change" stay distinct.
        /// </summary>
        public const string Change = "change";
        public const string ObjectType = "objectType";
        public const string ProjectVersion = "projectVersion";
      }

      /// <summary>
      /// Element names are PascalCase.
      /// </summary>
      public static class Elements
      {
        public const string ProjectHistory = "ProjectHistory";
        public const string Revision = "Revision";
        public const string ChangeSet = "ChangeSet";
        public const string Change = "Change";
      }
   }
}
