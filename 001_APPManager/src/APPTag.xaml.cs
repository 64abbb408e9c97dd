/*
 * Shows up to ten tag images for one app in a row of named Image slots. StartLoadTag builds a
 * per-app folder from appid, then on the UI dispatcher fills each slot in array order. A slot gets
 * its image from a PNG in that folder when one exists; otherwise a background download is started.
 * The download's completion handler saves the image to the folder and fills the slot. Slots beyond
 * the array's length are cleared. The Image elements must be named image0 to image9, because slots
 * are found by name.
 */
using System;


using System.Drawing.Imaging;

using System.IO;



using System.Threading;

using System.Windows;

using System.Windows.Controls;

using System.Windows.Media;

using System.Windows.Threading;



using APPManager.Download;

using I4Framework;



using Newtonsoft.Json.Linq;



namespace APPManager

{
    /// <summary>

    /// APPTag.xaml 的互動邏輯

    /// </summary>

    public partial class AppTag : UserControl

    {

        /// <summary>
        /// Must be set before StartLoadTag; an empty value makes that method do nothing.
        /// </summary>
        public string appid = "";

        /// <summary>
        /// Set by StartLoadTag. The completion handler later saves downloads under this path, so it
        /// must not change while downloads are pending.
        /// </summary>
        public string dirPath = "";



        public AppTag()

        {

            InitializeComponent();

        }



        #region 讀取與設定標籤



        /// <summary>
        /// A null array still creates the folder but leaves the images unchanged. Each tag object
        /// is read for "id", "name" and "url1"; url1 is used both as the cache file name and as the
        /// download name.
        /// </summary>
        public void StartLoadTag(JArray jarray_tag = null)

        {

            try

            {

                if (appid == "")

                {

                    return;

                }

                // The trailing backslash lets file names be appended directly.
                dirPath = MainContent.AppTagsPath + appid + "\\";



                if (!Directory.Exists(dirPath))

                {

                    Directory.CreateDirectory(this.dirPath);

                }

                if (jarray_tag != null)

                {

                    // Posted at ContextIdle because it touches Image elements, which can only be
                    // changed on the UI thread.
                    this.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new ThreadStart(delegate

                    {

                        try

                        {

                            int index = 0;

                            //每個標籤圖片

                            foreach (JObject jobject in jarray_tag)

                            {

                                // Only slots image0 to image9 exist, so at most ten tags are
                                // shown.
                                if (index > 9)

                                {

                                    break;

                                }

                                string id = "";

                                string name = "";

                                string url1 = "";

                                if (jobject["id"] != null)

                                {

                                    id = ((jobject["id"])).ToString();

                                }



                                if (jobject["name"] != null)

                                {

                                    name = ((jobject["name"])).ToString();

                                }



                                if (jobject["url1"] != null)

                                {

                                    url1 = ((jobject["url1"])).ToString();

                                }



                                if (id == "" || name == "" || url1 == "")

                                {

                                    return;



                                }



                                //判斷檔案是否存在


                                if (File.Exists(this.dirPath + url1))

                                {

                                    //使用圖檔

                                    ImageSource imgSource = Func.GetImageFromFile(this, this.dirPath + url1, System.Drawing.Imaging.ImageFormat.Png, true);

                                    this.AddTagImage(imgSource, index, name);

                                }

                                else

                                {

                                    // Passes the slot index and tooltip text along so the
                                    // completion handler knows which slot to fill.
                                    this.StartDownloadTagImage(url1, false, index, name, false);

                                }

                                index += 1;



                            }

                            // Clears leftover slots from count to 9. For example, 3 tags clear
                            // image9 down to image3. With more than nine tags, the loop does not
                            // run.
                            int l = (jarray_tag).Count;

                            for (int i = 9; i >= l; i--)

                            {

                                //找到該圖並設定

                                Image image = this.FindName("image" + i) as Image;

                                if (image != null)

                                {

                                    image.Source = null;

                                    image.ToolTip = "";

                                }

                            }

                        }

                        catch (Exception ex)

                        {

                            Func.SystemLogger(Define.LogStatus.ERROR, this, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });

                        }



                    }));

                }

            }

            catch (Exception ex)

            {

                Func.SystemLogger(Define.LogStatus.ERROR, this, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });

            }

        }


        //背景執行緒下載
        private void StartDownloadTagImage(string fileName, bool isReview, int index, string name, bool showLoading = true)

        {

            if (fileName !="")
            {
                // Runs the download on its own thread so the UI is not blocked. The slot index and
                // name are stored on the AppScreen so they come back through the event sender.
                Thread thread = new Thread(delegate () {
                    try
                    {
                        AppScreen appScreen = new AppScreen();
                        appScreen.index = index;
                        appScreen.name = name;
                        appScreen.OnCompletedEvent += new AppScreen.DownloadCompletedDelegate(appScreen_OnCompletedEvent);
                        appScreen.OnFailedEvent += new AppScreen.DownloadFailedDelegate(appScreen_OnFailedEvent);
                        appScreen.Download("APPManager", isReview, fileName);
                    }
                    catch (Exception ex)
                    {
                        Func.SystemLogger(Define.LogStatus.ERROR, this, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });
                    }
                    return;
                });
                // Set to STA before Start, which is required for the apartment state to take
                // effect.
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
            }

        }

        private void appScreen_OnFailedEvent(object sender, EventArgs e)
        {
            // Only I4EventArgs carry the failure data, so other argument types are ignored and the
            // slot stays as it was.
            I4EventArgs obj = e as I4EventArgs;

            if (obj == null)

            {

                return;

            }



            Func.SystemLogger(Define.LogStatus.ERROR, this, new string[] { obj.Data.ToString() });



        }

        private void appScreen_OnCompletedEvent(object sender, EventArgs e)

        {

            // This handler may run off the UI thread, so all work, including the file save, is
            // posted to the dispatcher.
            this.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new ThreadStart(delegate

           {

               try

               {

                   AppScreen appScreen = sender as AppScreen;
                   if (appScreen == null)
                   {

                       return;
                   }

                   int index = appScreen.index;

                   string name = appScreen.name;

                   string fileName = appScreen.imageFileName;

                   // The same memory stream is read twice: once here to write the PNG file, and
                   // again from its buffer below to build the displayed image.
                   System.Drawing.Image img = System.Drawing.Image.FromStream(appScreen.ImageMemStream);

                   // Writing the cached file is what lets a later StartLoadTag skip the download
                   // when the saved name matches url1.
                   img.Save(this.dirPath + fileName, ImageFormat.Png);

                   //使用圖檔

                   ImageSource imgSource = Func.ImageFromBuffer(appScreen.ImageMemStream.GetBuffer());

                   this.AddTagImage(imgSource, index, name);

               }

               catch (Exception ex)

               {

                   Func.SystemLogger(Define.LogStatus.ERROR, this, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });

               }

           }));

        }



        /// <summary>

        /// 加入標籤圖片

        /// </summary>

        /// <param name="index">位置</param>

        /// <param name="name">描述文字</param>

        private void AddTagImage(ImageSource source, int index, string name)

        {

            // An index with no matching named Image is ignored silently.
            try

            {

                //找到該圖並設定

                Image image = this.FindName("image" + index) as Image;

                if (image != null)

                {

                    image.Source = source;

                    image.ToolTip = name;

                }



            }

            catch (Exception ex)

            {

                Func.SystemLogger(Define.LogStatus.ERROR, this, new string[] { ex.Message + Environment.NewLine + ex.StackTrace });

            }

        }



        #endregion





    }

}
