/*
 * Platform file helpers that zip a string to bytes, unzip bytes back to a string, and read bundled
 * asset files.
 */
using System;

namespace CoreLibrary.App
{
    public interface IFileManager
    {
        byte[] ZipString(string input, Action<string> fileSavedAction = null);

	    string Unzip(byte[] bytes);

	    string ReadAssetFile(string filename);
    }
}
