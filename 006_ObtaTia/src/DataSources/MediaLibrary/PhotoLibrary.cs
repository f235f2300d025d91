/*
 * Builds photo albums from the top-level folders of the Pictures library and moves the special
 * ones to the front. Folders named by a special-name key are merged into one album per name, while
 * every other folder gets its own album. An empty library or any exception gives null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Shared.Utilities;
using Windows.Storage;

namespace ObtaTia.DataSources.MediaLibrary
{
    public class PhotoLibrary
    {
        public static readonly Dictionary<string, string> SpecialPictureFolderNameDict = new Dictionary<string, string>
        {
            { "Sample Pictures", LocalizedStrings.GetString("Sample Pictures") },
            { "Screenshots", LocalizedStrings.GetString("Screenshots") },
            { "Saved Pictures", LocalizedStrings.GetString("Saved Pictures") },
            { "Camera Roll", LocalizedStrings.GetString("Camera Roll") }
        };

        public static async Task<List<PhotoAlbum>> GetPhotoAlbum()
        {
            try
            {
                var folders = await KnownFolders.PicturesLibrary.GetFoldersAsync();

                if (folders != null && folders.Count > 0)
                {
                    var finalResult = new List<PhotoAlbum>();
                    foreach (var folder in folders)
                    {
                        // A matching album is found only by equal Name. A match merges the folder
                        // only when that name is special, so two ordinary folders with the same
                        // name stay separate albums.
                        PhotoAlbum item = finalResult.Find((p) => p.Name.Equals(folder.Name));

                        if (item != null && SpecialPictureFolderNameDict.ContainsKey(folder.Name))
                        {
                            item.AddFolder(folder);
                        }
                        else
                        {
                            finalResult.Add(new PhotoAlbum(folder));
                        }
                    }

                    foreach (var pair in SpecialPictureFolderNameDict)
                    {
                        // Each special album found is moved to index 0, so the one visited last
                        // ends up first. With specials A, B, C, D visited in that order, the list
                        // starts D, C, B, A.
                        var t = finalResult.FirstOrDefault(item => item.Name.Equals(pair.Key));
                        if (t != null)
                        {
                            finalResult.Remove(t);
                            finalResult.Insert(0, t);
                        }
                    }

                    return finalResult;
                }

                return null;
            }
            catch (Exception ex)
            {
                Logger.E("PhotoLibrary", "Get picture folders failed ex : {0}", ex.Message);
                return null;
            }
        }
    }
}
