using Quanotra.Payment.Base.Config;
using Quanotra.Payment.Base.Utils;
using System.Collections.Generic;


namespace Quanotra.Payment.Engine.Buckets
{
	/// <summary>
	/// Interface that defines a bucket that stores images
	/// </summary>
	public interface IImageFolder
	{
		/// <summary>
		/// Adds a series of images to the bucket
		/// </summary>
		/// <param name="config">The global user config</param>
		/// <param name="files">The collection of images that will be added</param>
		void AddImages(IUserConfig config, params IFile[] files);

		/// <summary>
		/// Removes a series of images from the bucket
		/// </summary>
		/// <param name="config">The global user config</param>
		/// <param name="filesNames">The series of images that will be removed from the bucket. The strings are the names of the images</param>
		void RemoveImages(IUserConfig config, params string[] filesNames);

		/// <summary>
		/// Deletes all images in the bucket
		/// </summary>
		/// <param name="config">The global user config</param>
		void DeleteAllImages(IUserConfig config);

		/// <summary>
		/// Gets the list of names of all the iamges in the bucket
		/// </summary>
		/// <param name="config">The global user config</param>
		/// <returns></returns>
		IEnumerable<string> GetAllImagesNames(IUserConfig config);

		/// <summary>
		/// Gets an image from the bucket
		/// </summary>
		/// <param name="config">The global user config</param>
		/// <param name="fileName">The name of the image that will be returned</param>
		/// <returns></returns>
		IFile GetImage(IUserConfig config, string fileName);

		/// <summary>
		/// Verifies whether a image exists in the bucket
		/// </summary>
		/// <param name="config">The global user config</param>
		/// <param name="fileName">The name of the image for which the existence is verified</param>
		/// <returns></returns>
		bool ImageExists(IUserConfig config, string fileName);
	}
}
