namespace Siemens.Automation.Multiuser.Powertools {
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
	internal sealed partial class CredentialsProvider
	{

		private static global::System.Resources.ResourceManager resourceMan;

		private static global::System.Globalization.CultureInfo resourceCulture;

		[global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		internal CredentialsProvider()
		{
		}

		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if ((resourceMan == null))
				{
					global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Siemens.Automation.Multiuser.Powertools.CredentialsProvider", typeof(CredentialsProvider).Assembly);
					resourceMan = temp;
				}
				return resourceMan;
			}
		}


		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Globalization.CultureInfo Culture
		{
			get
			{
				return resourceCulture;
			}
			set
			{
				resourceCulture = value;
			}
		}


		internal static string AlternateCredentialsPrompt
		{
			get
			{
				return ResourceManager.GetString("AlternateCredentialsPrompt", resourceCulture);
			}
		}


		internal static string Password
		{
			get
			{
				return ResourceManager.GetString("Password", resourceCulture);
			}
		}


		internal static string UserName
		{
			get
			{
				return ResourceManager.GetString("UserName", resourceCulture);
			}
		}
	}
}
