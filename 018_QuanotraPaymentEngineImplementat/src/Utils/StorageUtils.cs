/*
 * Validates single path segments for the engines, through one shared instance created on first
 * access.
 */
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Engine.Exceptions;
using System;
using System.Text.RegularExpressions;

namespace Quanotra.Payment.Engine.Implementation.Utils
{
    internal class StorageUtils
    {
        /// <summary>
        /// Matches one or more characters with no backslash, slash or colon, so "a.json" passes
        /// while "a/b", "C:x" and an empty name fail.
        /// </summary>
        private static readonly Regex ElementPattern = new Regex(@"^[^\\/:]+$");

        public void CheckFileName(IUserConfig config, String fileName)
        {
            // Throws with a null inner exception, since no underlying error exists to carry.
            if (!ElementPattern.Match(fileName).Success)
            {
                throw new EngineOperationException(
                    $"The file name {fileName} is not valid", 
                    EngineOperationException.Errors.InvalidFileName,
                    null);
            }
        }

        private static StorageUtils instance = null;

        public static StorageUtils Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new StorageUtils();
                }
                return instance;
            }
        }

        private StorageUtils() { }
    }
}
