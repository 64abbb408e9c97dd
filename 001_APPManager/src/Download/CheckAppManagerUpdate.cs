/*
 * Checks whether a newer AppManager build exists and downloads it or announces it.
 * CheckAvailableAppManager reads the id, current version and downloaded new version from
 * update.xml on a background thread, then starts an AppManagerInfo lookup. The completion handler
 * compares the server version with the downloaded one. It then downloads through AppManagerBinary
 * on a new thread, deletes obsolete zips, or calls ShowUpdateAlert. ShowUpdateAlert marshals to
 * the UI dispatcher to show a tray message and reveal the update buttons. The version fields are
 * shared between these steps and must be filled by CheckAvailableAppManager before its handlers
 * run.
 */
using CefSharp;
using forall;
using Gma.QrCodeNet.Encoding;
using Gma.QrCodeNet.Encoding.Windows.Render;
using I4Framework;
using I4Framework.Collections;
using static I4Framework.Define;
using I4Framework.Serializable;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Drawing.Text;
using System.IO;
using System.IO.Compression;
using System.Net.Cache;
using System.Security;
using System.Security.Cryptography;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Xml;

namespace APPManager.Download
{
	class CheckAppManagerUpdate
	{
		public static CheckAppManagerUpdate self;

		public string app_manager_id = "";
		public string app_manager_ver = "";
		public string app_manager_new_ver = "";
		public string app_manager_server_ver = "";

		/// <summary>
		/// Returns without raising anything when update.xml is missing. The thread ends once the
		/// lookup is queued, and the handlers run later from the web callback.
		/// </summary>
		public void CheckAvailableAppManager()
		{
			Thread thread = new Thread(() =>
			{
				try
				{
					string xml = Prop.AppRootPath + "update.xml";
					if (!File.Exists(xml))
					{
						return;
					}

					Property<string, string> npa = new Property<string, string>();
					XmlTextReader xr3 = new XmlTextReader(xml);
					xr3.XmlResolver = null;
					npa.ReadXml(xr3);
					xr3.Close();

					app_manager_id = npa["AppManagerKey"];
					app_manager_ver = npa["AppManagerCurrVer"];
					app_manager_new_ver = npa["AppManagerNewVer"];

					AppManagerInfo updClient = new AppManagerInfo();
					updClient.OnCompletedEvent += new AppManagerInfo.DownloadCompletedDelegate(appManagerInfo_OnCompletedEvent);
					updClient.OnFailedEvent += new AppManagerInfo.DownloadFailedDelegate(appManagerInfo_OnFailedEvent);
					updClient.Download(app_manager_id);
				}
				catch (Exception ex)
				{
					Func.SystemLogger(LogStatus.DEBUG, this, ex.Message + Environment.NewLine + ex.StackTrace);
				}
			});

			thread.SetApartmentState(ApartmentState.MTA);
			thread.Start();
		}

		/// <summary>
		/// With AutoDownloadSystemUpdate set to "0", nothing is downloaded and only the alert is
		/// shown. In that branch app_manager_server_ver is not updated here, so the alert uses the
		/// value stored by the lookup handler.
		/// </summary>
		public void DownloadBinary(string id, string version)
		{
			try
			{
				string autoUpdate = Func.GetAppGlobalPermanentData("AutoDownloadSystemUpdate", "1", false).ToString();
				if (autoUpdate == "0")
				{
					ShowUpdateAlert();
				}
				else
				{
					// Stored before the thread starts so that ShowUpdateAlert, run after the
					// download completes, checks against this version.
					app_manager_server_ver = version;
					ThreadStart thdstart = () =>
					{
						try
						{
							AppManagerBinary binDown = new AppManagerBinary();
							binDown.OnDownloadCompletedEvent += new AppManagerBinary.DownloadCompletedDelegate(appManagerBinary_OnCompletedEvent);
							binDown.OnFailedEvent += new AppManagerBinary.DownloadFailedDelegate(appManagerBinary_OnFailedEvent);
							binDown.Download(id, version, "AppManagerNewVer");
						}
						catch (Exception ex)
						{
							Func.SystemLogger(LogStatus.DEBUG, this, ex.Message + Environment.NewLine + ex.StackTrace);
						}
					};
					Thread thread = new Thread(thdstart);
					thread.SetApartmentState(ApartmentState.MTA);
					thread.Start();
				}
			}
			catch (Exception ex)
			{
				Func.SystemLogger(LogStatus.DEBUG, this, ex.Message + Environment.NewLine + ex.StackTrace);
			}
		}

		private void appManagerInfo_OnFailedEvent(object sender, EventArgs e)
		{
			Func.SystemLogger(LogStatus.STEP, this, "appManagerInfo_OnFailedEvent");
		}

		private void appManagerInfo_OnCompletedEvent(object sender, EventArgs e)
		{
			try
			{
				// A sender that is not an AppManagerInfo gives null here, and the resulting
				// exception is caught and logged.
				AppManagerInfo client = sender as AppManagerInfo;

				app_manager_server_ver = client.version;

				// When CompareVersion returns true for the server version against the
				// already-downloaded version, the server build is fetched.
				bool compare_version = MainContent.CompareVersion(app_manager_server_ver, app_manager_new_ver);
				if (compare_version)
				{
					DownloadBinary(app_manager_id, app_manager_server_ver);
				}
				else
				{
					// For example, id "X" with new version "1.2" looks for Update\X.1.2.zip under
					// the application root.
					string zipFile = Prop.AppRootPath + @"Update\" + app_manager_id + "." + app_manager_new_ver + ".zip";
					if (File.Exists(zipFile))
					{
						// A zip whose version equals the running one has already been applied, so
						// the zips for this id are deleted. Otherwise the pending zip is
						// announced.
						if (app_manager_new_ver == app_manager_ver)
						{
							MainContent.self.DeleteZipFile(Prop.AppRootPath + "Update", app_manager_id);
						}
						else
						{
							ShowUpdateAlert();
						}
					}
					else
					{
						// With no zip present, a differing recorded version is downloaded again.
						// Matching versions need nothing.
						if (app_manager_new_ver != app_manager_ver)
						{
							ThreadStart thdstart = () =>
							{
								try
								{
									AppManagerBinary binDown = new AppManagerBinary();
									binDown.OnDownloadCompletedEvent += new AppManagerBinary.DownloadCompletedDelegate(appManagerBinary_OnCompletedEvent);
									binDown.OnFailedEvent += new AppManagerBinary.DownloadFailedDelegate(appManagerBinary_OnFailedEvent);
									binDown.Download(app_manager_id, app_manager_new_ver, "AppManagerNewVer");
								}
								catch (Exception ex)
								{
									Func.SystemLogger(LogStatus.DEBUG, this, ex.Message + Environment.NewLine + ex.StackTrace);
								}
							};
							Thread thread = new Thread(thdstart);
							thread.SetApartmentState(ApartmentState.MTA);
							thread.Start();
						}
					}
				}
			}
			catch (Exception ex)
			{
				Func.SystemLogger(LogStatus.DEBUG, this, ex.Message + Environment.NewLine + ex.StackTrace);
			}
		}

		private void appManagerBinary_OnFailedEvent(object sender, EventArgs e)
		{
			Func.SystemLogger(LogStatus.STEP, this, "appManagerBinary_OnFailedEvent");
		}

		private void appManagerBinary_OnCompletedEvent(object sender, EventArgs e)
		{
			ShowUpdateAlert();
		}

		/// <summary>
		/// The alert is skipped when alertAppid already holds the current server version under
		/// "AppManager", so one version is announced at most once through that entry.
		/// </summary>
		private void ShowUpdateAlert()
		{
			ThreadStart thdstart = null;

			try
			{
				if (!MainContent.alertAppid.ContainsKey("AppManager") || MainContent.alertAppid["AppManager"].ToString() != app_manager_server_ver)
				{
					// The tray and buttons belong to the UI thread, so the work is queued on its
					// dispatcher. BeginInvoke returns before the UI changes run.
					Dispatcher dispatcher = MainContent.self.Dispatcher;

					if (thdstart == null)
					{
						thdstart = () =>
						{
							try
							{
								// The lambda reads app_manager_server_ver when it runs, not when
								// it is queued.
								MainContent.self.ShowSystemTrayMessage(Func.GetResource("App.Name", "APP Manager").ToString() + Func.GetAppGlobalPermanentData("Postfix." + Prop.AppCulture, "", false), Func.GetResource("APPM.k915", null).ToString(), "AppManager", app_manager_server_ver);
								MainContent.self.ChangeSystemTrayIcon(true);

								// A disabled btn4 is re-enabled but collapsed, and btn3 is the
								// button made visible in the main window.
								if (MainContent.self.btn4.IsEnabled == false)
								{
									MainContent.self.btn4.IsEnabled = true;
									MainContent.self.btn4.Visibility = Visibility.Collapsed;
								}

								MainContent.self.btn3.Visibility = Visibility.Visible;

								if (MenuBar.btn4 != null)
								{
									MenuBar.btn4.Visibility = Visibility.Visible;
								}

								if (MenuBar2.self != null && MenuBar2.self.btn4 != null)
								{
									MenuBar2.self.btn4.Visibility = Visibility.Visible;
									MenuBar2.self.btn4.ToolTip = null;

									// Only the window variant with postfix "4" also exposes the
									// system-update menu entry.
									if (MainContent.MainWindowPostfix == "4")
									{
										MainContent.self.menu_systemUpdate.Visibility = Visibility.Visible;
										MainContent.self.menu_systemUpdate.ToolTip = null;
									}

									Common.ShowUpdateButtonToolTip();
								}
							}
							catch (Exception ex)
							{
								Func.SystemLogger(LogStatus.DEBUG, this, ex.Message + Environment.NewLine + ex.StackTrace);
							}
						};
					}
					dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, thdstart);
				}
			}
			catch (Exception ex)
			{
				Func.SystemLogger(LogStatus.DEBUG, this, ex.Message + Environment.NewLine + ex.StackTrace);
			}
		}
	}
}
