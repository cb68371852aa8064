/*
 * Looks up a localized command status message by name through the registered string resource
 * manager. It passes the user configuration together with a fixed category name and namespace to
 * select the resource set.
 */
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Resources;
using System;
using System.CodeDom.Compiler;
using System.Resources;

namespace Quanotra.Payment.Api.Implementation.Resources
{
    public class ResourcesProvider
    {
        public static String GetCommandStatusMsg(IUserConfig config, string msgName)
        {
            // The manager is resolved on every call, so one must already be registered.
            return InterfaceProvider.Provide<IStringResourceManager>().GetStringResource(config, 
                                                                                         "Api.Implementation", // category name 
                                                                                         "CommandStatusMessages", // master assembly namespace 
                                                                                         msgName); 
        }

    }
}
