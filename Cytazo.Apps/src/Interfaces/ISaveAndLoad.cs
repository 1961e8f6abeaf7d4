/*
 * Saves and loads text by file name.
 */
namespace Cytazo.Apps.Interfaces
{
	public interface ISaveAndLoad
	{
		void SaveText(string filename, string text);

		string LoadText(string filename);
	}
}
