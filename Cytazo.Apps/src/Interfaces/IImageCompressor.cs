/*
 * Photo preparation: moving a picture into an upload folder, then compressing it into avatar
 * bytes.
 */
using System.IO;
using System.Threading.Tasks;

namespace Cytazo.Apps.Interfaces
{
	public interface IImageCompressor
	{
		Task<byte[]> CompressProfileAvatar(string path);

		Task<string> MoveToUploadFolder(string path, Stream fs);
	}
}
