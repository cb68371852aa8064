/*
 * Pulls files out of a tar.gz archive through the provided IArchiver: either the single xml bvr
 * file or the tiff images, logging each extraction, with callers reaching it through the lazily
 * created Instance.
 */
using Quanotra.Payment.Base;
using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Utils;
using Quanotra.Payment.Business.Exceptions;
using Quanotra.Payment.Storage.Log;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quanotra.Payment.Business.Implementation.Bvr
{
    internal class BvrExtractor
    {
        /// <summary>
        /// Set on the first read of Instance and reused afterwards; the class holds no other state.
        /// </summary>
        private static BvrExtractor instance;
        
        public IFile ExtractBvrFromArchive(IUserConfig config, IFile archive)
        {
            var logger = InterfaceProvider.Provide<ILogger>();
            logger.WriteLine(config, $"Business::Bvr - Unarchiving file {archive.FileName} and extracting bv");

            var archiver = InterfaceProvider.Provide<IArchiver>();
            var xmlFiles = archiver.Extract(archive, "xml");
            // Exactly one xml entry is accepted: none, or two or more, both raise
            // ArchiveBvrExtractError, so ElementAt(0) below always finds an element.
            if (xmlFiles.Count() != 1)
            {
                throw new ParsingException("Only a single bvr (xml) file should be contained in the tar.gz archive", ParsingException.Errors.ArchiveBvrExtractError, null);
            }
            return xmlFiles.ElementAt(0);
        }

        public IEnumerable<IFile> ExtractImagesFromArchive(IUserConfig config, IFile archive)
        {
            // Failures while providing, logging or extracting are wrapped as
            // ArchiveImagesExtractError with the cause kept as inner; the image count is not
            // checked, so no tiff files is not an error.
            try
            {
                var logger = InterfaceProvider.Provide<ILogger>();
                logger.WriteLine(config, $"Business::Bvr - Unarchiving file {archive.FileName} and extracting images");

                var archiver = InterfaceProvider.Provide<IArchiver>();
                var tiffFiles = archiver.Extract(archive, "tiff");

                return tiffFiles;
            }
            catch (Exception e)
            {
                throw new ParsingException("Could not extract images from the tar.gz archive", ParsingException.Errors.ArchiveImagesExtractError, e);
            }
        }

        public static BvrExtractor Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new BvrExtractor();
                }
                return instance;
            }
        }
    }
}
