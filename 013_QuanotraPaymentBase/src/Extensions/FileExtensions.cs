using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Base.Utils.Unarchive;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quanotra.Payment.Base.Extensions
{
    /// <summary>
    /// Expands a file into its archive entries, or returns it alone.
    /// </summary>
    public static class FileExtensions
    {
        /// <summary>
        /// The result is always a list. Any failure while detecting or extracting returns a list
        /// holding only the original file.
        /// </summary>
        public static IEnumerable<IFile> Unarchive(this IFile file)
        {
            IUnarchiverFactory unarchiverFactory = InterfaceProvider.Provide<IUnarchiverFactory>();

            try
            {
                if (unarchiverFactory.IsArchive(file))
                {
                    IUnarchiver unarchiver = unarchiverFactory.Create(file);

                    // ToList runs extraction now, so errors from lazy readers land in the catch
                    // below.
                    return unarchiver.Unarchive(file).ToList();
                }
                else
                {
                    return new List<IFile> { file };
                }
            }
            catch (Exception)
            {
                //if the file format was not good enough for the unarchivers, there must be an exception thrown, so we return the content of the file
                return new List<IFile> { file };
            }
        }
    }
}
