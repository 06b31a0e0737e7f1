using System;
using System.Collections.Generic;
using System.IdentityModel;
using System.IdentityModel.Claims;
using System.IdentityModel.Policy;
using System.Linq;
using System.Security.Principal;

namespace Siemens.Automation.Multiuser.Server.Common.Security
{
    /// <summary>   Acl roles policy. </summary>
    public sealed class AclRolesPolicy : IAuthorizationPolicy
    {
        private readonly IRoleResolver m_RoleResolver;

        /// <summary>   Initializes a new instance of the <see cref="AclRolesPolicy"/> class. </summary>
        ///
        /// <param name="roleResolver"> The role resolver. </param>
        public AclRolesPolicy(IRoleResolver roleResolver)
        {
            this.m_RoleResolver = roleResolver;
        }

        /// <summary>
        /// When implemented in a derived class, evaluates the specified 
        /// <see cref="T:System.IdentityModel.Policy.EvaluationContext" /> to 
        /// determine whether authorization is granted; providing an extensibility 
        /// point for the custom authorization checks.
        /// </summary>
        /// <param name="evaluationContext">The 
        /// <see cref="T:System.IdentityModel.Policy.EvaluationContext" />, which 
        /// represents the authorization context evaluated by this authorization 
        /// policy.</param>
        /// <param name="state">A reference to a user specified authorization state.</param>
        /// <returns>true if authorization is granted by this authorization policy.</returns>
        public bool Evaluate(EvaluationContext evaluationContext, ref object state)
        {
            if (evaluationContext == null)
            {
                throw new ArgumentNullException("evaluationContext");
            }

            var windowsIdentity = GetWindowsIdentity(evaluationContext);
            if (windowsIdentity == null)
            {
                // No identities yet; ask the framework to evaluate this policy again later.
                return false;
            }
            // WCF takes the thread principal from the "Principal" property when
            // PrincipalPermissionMode is Custom, so the access-list roles apply to role checks.
            evaluationContext.Properties["Principal"] = new AclPrincipal(GetWindowsIdentity(evaluationContext), m_RoleResolver);
            // Replaces the incoming identity list, so later stages see only the selected Windows
            // identity.
            evaluationContext.Properties["Identities"] = new List<IIdentity> { windowsIdentity };

            // Returning true tells the framework this policy needs no further evaluation pass.
            return true;
        }

        private static WindowsIdentity GetWindowsIdentity(EvaluationContext evaluationContext)
        {
            var identities = default(object);
            // A context with no "Identities" entry yields null instead of an exception.
            if (!evaluationContext.Properties.TryGetValue("Identities", out identities))
            {
                return null;
            }

            var identityList = identities as IList<IIdentity>;
            if (identityList == null || identityList.Count == 0)
            {
                throw new NotSupportedException("At least one identity must be provided.");
            }

            // Only the first Windows identity in the list is used; any later ones are ignored.
            foreach (var windowsIdentity in identityList.OfType<WindowsIdentity>())
            {
                return windowsIdentity;
            }

            throw new NotSupportedException("Windows identity must be provided.");
        }

        /// <summary>
        /// Gets a <see cref="T:System.IdentityModel.Claims.ClaimSet" /> that 
        /// represents the source of the 
        /// <see cref="T:System.IdentityModel.Policy.IAuthorizationPolicy" /> 
        /// object.
        /// </summary>
        /// <returns>The <see cref="T:System.IdentityModel.Claims.ClaimSet" /> 
        /// that represents the source of the 
        /// <see cref="T:System.IdentityModel.Policy.IAuthorizationPolicy" /> 
        /// object</returns>
        public ClaimSet Issuer
        {
            // The policy reports the system claim set as its issuer.
            get { return ClaimSet.System; }
        }

        /// <summary>
        /// Gets an ID associated with this 
        /// <see cref="T:System.IdentityModel.Policy.IAuthorizationComponent" />.
        /// </summary>
        /// <returns>The unique ID associated with this 
        /// <see cref="T:System.IdentityModel.Policy.IAuthorizationComponent" />
        /// </returns>
        public string Id
        {
            // A fixed identifier, so every instance of this policy reports the same Id.
            get { return "{88AAD070-EA9B-49FC-865B-7D6B386F63E0}"; }
        }
    } /* cls */
} /* ns */
