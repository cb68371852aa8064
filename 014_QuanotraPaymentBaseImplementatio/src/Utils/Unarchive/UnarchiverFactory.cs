/*
 * Picks the extractor for an archive by file-name pattern or by format value, and tells whether a
 * file name looks like a supported archive. Names or formats that match nothing throw
 * ArgumentException.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Base.Utils.Unarchive;

namespace Quanotra.Payment.Base.Implementation.Utils.Unarchive
{
    internal class UnarchiverFactory : IUnarchiverFactory
    {
        /// <summary>
        /// Matches names ending in .tar.gz or .TAR.GZ, optionally followed by .old or .OLD, with at
        /// least one character before. Mixed case such as .Tar.Gz and the .tgz form do not match.
        /// </summary>
        private readonly Regex TargGzPattern = new Regex(@"^.+\.(tar\.gz|TAR\.GZ)(\.(old|OLD))?$");
        private readonly Regex ZipPattern = new Regex(@"^.+\.(zip|ZIP)(\.(old|OLD))?$");

        public IUnarchiver Create(IFile archive)
        {
            // Tar.gz is tested first. For example, "pkg.tar.gz.old" gives a TarGzUnarchiver,
            // "pkg.ZIP" a ZipUnarchiver and "pkg.rar" an ArgumentException.
            if (TargGzPattern.Match(archive.FileName).Success)
            {
                return new TarGzUnarchiver();
            }

            if (ZipPattern.Match(archive.FileName).Success)
            {
                return new ZipUnarchiver();
            }

            throw new ArgumentException(
                string.Format(CultureInfo.InvariantCulture,
                    "Cannot extract content because the format of file {0} is not supported", archive.FileName));
        }

        public IUnarchiver Create(ArchiveFormats format)
        {
            switch (format)
            {
                case ArchiveFormats.Zip:
                    return new ZipUnarchiver();
                case ArchiveFormats.TarGz:
                    return new TarGzUnarchiver();
            }

            throw new ArgumentException(
                string.Format(CultureInfo.InvariantCulture, "Unarchiving of format {0} not supported",
                    format.ToString()));
        }

        public bool IsArchive(IFile file)
        {
            // Uses the same two patterns as Create, so a true result means Create(IFile) will not
            // throw.
            if (TargGzPattern.Match(file.FileName).Success)
            {
                return true;
            }

            if (ZipPattern.Match(file.FileName).Success)
            {
                return true;
            }

            return false;
        }
    }
}
