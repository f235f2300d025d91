/*
 * Attached properties that let a XAML Image load its picture from a URL or file path through an
 * on-disk cache. Setting Source starts SetImageSource. It first shows the optional LoadingSource
 * placeholder, then resolves the string to a local file. That file is a non-empty cached copy if
 * one exists; otherwise it is a downloaded copy for http URLs or a 240-pixel thumbnail for local
 * photos, both written into the cache folder under a name from MD5Helper. The picture is applied
 * and faded in only if Source still holds the same string after the awaits; failures leave the
 * placeholder in place.
 */
using Shared.BaseClass;
using Shared.Utilities;
using System;
using System.IO;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.Storage.Streams;
using Windows.Web.Http;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Media.Imaging;

namespace MediaWall.UIControls
{
    public class ImageControl
    {
        private const string TAG = "ImageControl";

        #region DependencyProperty

        /// <summary>
        /// Attached string property whose change callback starts the asynchronous load; the null
        /// default means nothing loads until a value is set.
        /// </summary>
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.RegisterAttached("Source", typeof(string), typeof(ImageControl),
                                                new PropertyMetadata(null, SourcePropertyChanged));

        public static void SetSource(Image image, string value)
        {
            image.SetValue(SourceProperty, value);
        }

        public static string GetSource(Image image)
        {
            return (string)image.GetValue(SourceProperty);
        }

        private static void SourcePropertyChanged(DependencyObject dependencyObject,
                                                  DependencyPropertyChangedEventArgs args)
        {
            // Clearing the property or setting the same value starts no load, so the current
            // picture stays.
            if (null == args.NewValue)
                return;
            if (args.NewValue == args.OldValue)
                return;
            // Attaching Source to anything other than an Image is ignored.
            var image = dependencyObject as Image;
            if (image != null)
            {
                string imageurl = args.NewValue as string;
                if (!string.IsNullOrEmpty(imageurl))
                    SetImageSource(image, imageurl);
            }
        }

        #endregion

        #region

        /// <summary>
        /// Placeholder URI with no change callback; it is read once at the start of each load, so
        /// it must be set before Source to apply to that load.
        /// </summary>
        public static readonly DependencyProperty LoadingSourceProperty =
            DependencyProperty.RegisterAttached("LoadingSource", typeof(string), typeof(ImageControl),
                                                new PropertyMetadata(null));

        public static void SetLoadingSource(UIElement element, string value)
        {
            element.SetValue(LoadingSourceProperty, value);
        }

        public static string GetLoadingSource(UIElement element)
        {
            return (string)element.GetValue(LoadingSourceProperty);
        }

        #endregion

        #region

        /// <summary>
        /// Because this is async void, errors cannot reach the caller and are logged by the catch
        /// instead. Several loads for one Image can overlap, and the final GetSource check lets
        /// only the load for the current value set the picture.
        /// </summary>
        private static async void SetImageSource(Image image, string imageurl)
        {
            string uri = string.Empty;
            string loadingcover = GetLoadingSource(image);
            // Without a placeholder, the previous picture is cleared so it is not shown while the
            // new one loads.
            if (string.IsNullOrEmpty(loadingcover))
            {
                image.Source = null;
            }
            else
            {
                image.Source = new BitmapImage(new Uri(loadingcover));
            }

            try
            {
                StorageFolder cachePicFolder = await FileInfoHelper.GetCacheForder();
                // Paths already inside the cache folder are used as they are; anything else is
                // looked up in, or added to, the cache. An http URL always takes this branch, even
                // if its text contains the cache path.
                if (imageurl.StartsWith("http://") || !imageurl.Contains(cachePicFolder.Path))
                {
                    StorageFile cachePicFile = await FileInfoHelper.GetCacheImage(imageurl);
                    if (null != cachePicFile)
                    {
                        var basicProperties = await cachePicFile.GetBasicPropertiesAsync();
                        // A zero-length cache file is treated as missing and removed, so the image
                        // is fetched again rather than shown empty.
                        if (0 == basicProperties.Size)
                        {
                            await cachePicFile.DeleteAsync();
                            cachePicFile = null;
                        }
                    }

                    if (null != cachePicFile)
                    {
                        uri = cachePicFile.Path;
                    }
                    else if (imageurl.StartsWith("http://"))
                    {
                        uri = await GetImageFromNetWork(imageurl);
                    }
                    else
                    {
                        uri = await GetImageFromLocal(imageurl);
                    }

                    // No usable file was produced, so the placeholder, if any, stays.
                    if (string.IsNullOrEmpty(uri))
                        return;
                }
                else
                {
                    uri = imageurl;
                }

                if (!string.IsNullOrEmpty(uri))
                {
                    // Opening the file confirms it exists; a missing path throws and is logged by
                    // the catch below.
                    StorageFile file = await StorageFile.GetFileFromPathAsync(uri);
                    // Source may have changed during the awaits. For example, if it went from A to
                    // B, the load for A ends here without overwriting B's picture.
                    if (null != file && imageurl == GetSource(image))
                    {
                        image.Source = new BitmapImage(new Uri(uri));
                        Logger.I(TAG, "Loading image : {0}", imageurl);
                        StartStotyboard(image);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.E(TAG, ex.Message);
            }
        }

        private static void StartStotyboard(Image img)
        {
            //渐现效果
            var storyboard = new Storyboard();
            // Each call builds a new storyboard, so the fade always restarts from fully
            // transparent.
            var doubleanimationop = new DoubleAnimation() { From = 0, To = 1, Duration = TimeSpan.FromMilliseconds(300) };
            Storyboard.SetTarget(doubleanimationop, img);
            Storyboard.SetTargetProperty(doubleanimationop, "Opacity");
            storyboard.Children.Add(doubleanimationop);

            storyboard.Begin();
        }

        #endregion

        private static async Task<string> GetImageFromNetWork(string imageurl)
        {
            try
            {
                // Up to five attempts are made, and the loop ends once a file is written or tried
                // reaches 5. For example, failures on attempts 1 and 2 and success on 3 leave
                // tried at 3 and return the path.
                var tried = 0;
                StorageFile file = null;
                //execute Try-Catch Many times because sometimes network maybe unstable
                while (!(tried >= 5 || file != null))
                {
                    try
                    {
                        tried += 1;
                        using var httpClient = new HttpClient();
                        using var response = await httpClient.GetAsync(new Uri(imageurl));
                        // A non-success status throws, sending this attempt to the catch and on to
                        // the next try.
                        response.EnsureSuccessStatusCode();
                        using (IInputStream stream = await response.Content.ReadAsInputStreamAsync())
                        {
                            StorageFolder cachePicFolder = await FileInfoHelper.GetCacheForder();
                            // ReplaceExisting lets a retry overwrite whatever an earlier attempt
                            // left under the same cache name.
                            file = await cachePicFolder.CreateFileAsync(MD5Helper.GetImageCacheMd5String(imageurl), CreationCollisionOption.ReplaceExisting);
                            using (Stream writestream = await file.OpenStreamForWriteAsync())
                            {
                                await stream.AsStreamForRead().CopyToAsync(writestream);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // A file created before the copy failed is deleted so a partial download
                        // is never returned; resetting file keeps the loop retrying.
                        if (file != null) await file.DeleteAsync();
                        file = null;
                    }
                }

                if (file != null)
                    return file.Path;

                return string.Empty;
            }
            catch
            {
                // Reached if deleting a partial file throws; the caller then gets an empty path.
                return string.Empty;
            }
        }

        private static async Task<string> GetImageFromLocal(string filePath)
        {
            // Only extensions that FileInfoHelper classes as photos get a thumbnail; other files
            // yield an empty path and no picture.
            FileTypeEnum fileType = FileInfoHelper.GetFileType(Path.GetExtension(filePath));
            if (fileType != FileTypeEnum.Photo)
            {
                return string.Empty;
            }
            ThumbnailMode thumbnailmode = ThumbnailMode.DocumentsView;
            try
            {
                var tried = 0;
                StorageFile cachePicFile = null;
                StorageFile file = null;
                // The loop ends as soon as cachePicFile is assigned by CreateFileAsync; an
                // exception leaves through the catch instead.
                while (!(tried > 5 || cachePicFile != null))
                {
                    tried += 1;
                    StorageFolder cachePicFolder = await FileInfoHelper.GetCacheForder();
                    cachePicFile = await cachePicFolder.CreateFileAsync(MD5Helper.GetImageCacheMd5String(filePath), CreationCollisionOption.ReplaceExisting);
                    file = await Windows.Storage.StorageFile.GetFileFromPathAsync(filePath);
                    using (var fileStream = await cachePicFile.OpenStreamForWriteAsync())
                    {
                        // Stores a thumbnail scaled toward 240 pixels rather than copying the full
                        // original file.
                        using (StorageItemThumbnail itemThumbnail = await file.GetThumbnailAsync(thumbnailmode, 240, ThumbnailOptions.ResizeThumbnail))
                        {
                            if (itemThumbnail.Size > 0)
                            {
                                await itemThumbnail.AsStreamForRead().CopyToAsync(fileStream);
                            }
                            else
                            {
                                // An empty thumbnail leaves the cache file empty, and the size
                                // check below then deletes it.
                                break;
                            }
                        }
                    }
                }

                var basicProperties = await cachePicFile.GetBasicPropertiesAsync();
                // Only a non-empty cache file is returned; an empty one is deleted so it is not
                // later picked up as a cache hit.
                if (cachePicFile != null && basicProperties.Size > 0)
                {
                    return cachePicFile.Path;
                }
                if (cachePicFile != null)
                    await cachePicFile.DeleteAsync();
                return string.Empty;
            }
            catch (Exception)
            {
                // Any failure, such as a missing source file, yields an empty path.
                return string.Empty;
            }
        }
    }
}
