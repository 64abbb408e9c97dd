/*
 * Takes a JSON app list, stores it as the app's permanent "AppIdList" value, and brings the
 * on-screen app items in line with it. Two input formats are handled. When NewAppManager is "2",
 * the list is an array of app objects that carry release or review blocks. Otherwise it is an
 * object of arrays named CATE, DEL, HIDE and ADD, which drive category labels, remote removal,
 * desktop shortcut cleanup and additions. Each per-app UI change is queued to the control's
 * Dispatcher while the calling thread blocks on the shared Done event, so entries are applied one
 * at a time and in list order; reordering and removal of items missing from the new list are
 * queued afterwards without waiting, and IsPathInsideFolder checks both file deletions against
 * paths that resolve outside their base folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Drawing;
using System.Threading;
using System.Linq;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Xml;

using Microsoft.Win32;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using CefSharp;
using CefSharp.Wpf;

using I4Framework.Serializable;
using APPManager;
using APPManager.Download;
using I4Framework;
using MImage = System.Windows.Controls.Image;
using System.Windows.Documents.Serialization;
using System.Windows.Ink;
using System.Windows.Controls.Primitives;

namespace APPManager
{
    public partial class MainContent : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Updates the app items from data, a JSON list that comes either from a fresh fetch or
        /// from cache, as isCache tells. isCache only matters for existing items in the "2" format,
        /// where tags are reloaded only when it is false. The string actually parsed is
        /// json_appIdList, so blank data reprocesses the last stored list instead of clearing
        /// anything. The ids collected in add_appid during parsing decide, at the end, which listed
        /// items survive.
        /// </summary>
        private void UpdateAppListFromJsonString(String data, bool isCache)
        {
            // Anything thrown outside the per-entry catches ends in the final catch, such as
            // malformed JSON or a missing required key. That catch logs the stored list text and
            // skips the finishing steps for this call: isFirstLoad, m_hasLoadedAppId, the finished
            // message, UpdateAppList and UpdateControllerList.
            try
            {
                // Only non-blank text that differs from the stored list replaces it and is
                // persisted. Tracing the branches: a "[]" that differs from the stored list is
                // taken here, so the "[]" branch below is reached only when data already equals
                // the stored text. Identical non-blank data matches no branch and is simply
                // processed again. A null data throws at Trim and ends in the outer catch.
                if (json_appIdList != data && data.Trim() != "")
                {
                    // The raw text is saved before it is parsed, so a list that later fails to
                    // parse is still stored and is parsed again on the next call that brings blank
                    // or identical data.
                    json_appIdList = data;
                    Func.SetAppPermanentData("AppIdList", json_appIdList);
                }
                else if (data.Trim() == "")
                {
                    // Blank data leaves json_appIdList as it was, so the rest of the method runs
                    // on the previous list while the user sees an app list error notice titled
                    // with App.Name plus the culture's Postfix value.
                    Func.SystemLogger(Define.LogStatus.INFO, this, "[UpdateAppListFromJsonString] app list data = " + data);

                    ShowSystemTrayMessage(Func.GetResource("App.Name", "APP Manager").ToString() + Func.GetAppGlobalPermanentData("Postfix." + Prop.AppCulture, "", false), Func.GetResource("APPM.k106", "App list error").ToString(), "", "", false, 0, 0, "", "", "", "", true);
                }
                else if (data.Trim() == "[]")
                {
                    // Reached only when data equals the stored list and trims to "[]"; the empty
                    // list is logged and saved again.
                    Func.SystemLogger(Define.LogStatus.INFO, this, "[UpdateAppListFromJsonString] app list data = " + data);

                    json_appIdList = data;
                    Func.SetAppPermanentData("AppIdList", json_appIdList);
                }

                // add_appid gathers the ids that stay listed. In the "2" format only entries that
                // pass the status filter are added. In the other format every ADD entry's ID is
                // added first thing, so an entry that later fails, or that is a controller, still
                // counts. The removal passes near the end drop listed items whose id is not in it.
                List<String> add_appid = new List<String>();

                //Get appIdList
                if (NewAppManager == "2")
                {
                    // The "2" format must deserialize to a JSON array. Any other top-level value
                    // makes stuff2 null, so the loop is skipped and add_appid stays empty. The
                    // later removal pass then takes every big item out of AppList3 and every
                    // management panel item whose btn_cancel is not visible.
                    var stuff = JsonConvert.DeserializeObject(json_appIdList);
                    JArray stuff2 = stuff as JArray;
                    if (stuff2 != null)
                    {
                        // Every element must be an object with appid, appname, target_audience,
                        // force_update and category. A non-object element fails the cast, and a
                        // missing key makes ToString run on null. Both end in the outer catch,
                        // which stops the whole update rather than skipping one app.
                        foreach (JObject root in stuff2)
                        {
                            String appid = root["appid"].ToString();
                            String appname = root["appname"].ToString();
                            String target_audience = root["target_audience"].ToString();
                            String force_update = root["force_update"].ToString();
                            String category = root["category"].ToString();

                            // status_code stays "0" and the fields below stay empty until a block
                            // is read. When no usable review or release object exists, the whole
                            // block below is skipped, so the app is never added to add_appid and
                            // any item already showing it is removed at the end.
                            String status_code = "0";

                            String version = "";
                            String description = "";
                            String updatedAt = "";
                            String update_info = "";

                            JArray jarray_tag = null;
                            if (root["tags"] != null)
                            {
                                jarray_tag = root["tags"] as JArray;
                            }

                            // With isReviewVersion set, a "review" object is preferred over
                            // "release". The release block is used when review mode is off or no
                            // review object is present.
                            JObject jobj_release = null;
                            bool isReview = false;
                            if (isReviewVersion && root["review"] != null)
                            {
                                jobj_release = root["review"] as JObject;
                                isReview = true;
                            }
                            if (jobj_release == null && root["release"] != null)
                            {
                                jobj_release = root["release"] as JObject;
                            }

                            if (jobj_release != null)
                            {
                                // status_code and force_update from the chosen block override the
                                // defaults, so a block's force_update wins over the app's
                                // top-level value.
                                if (jobj_release["status_code"] != null)
                                    status_code = jobj_release["status_code"].ToString();

                                if (jobj_release["force_update"] != null)
                                    force_update = jobj_release["force_update"].ToString();

                                // A review block admits status "06", "08" and "12"; a release
                                // block admits only "12". A rejected entry jumps to the next app
                                // before add_appid and the UI step. For example, a release whose
                                // status_code is "06" is dropped, and an existing item for it is
                                // removed by the final pass.
                                if (isReview)
                                {
                                    if (status_code != "06" && status_code != "08" && status_code != "12") // 進入app所在地區有分為 releass版、beta版、開發版...等
                                        continue;

                                    add_appid.Add(appid);
                                }
                                else
                                {
                                    if (status_code != "12")
                                        continue;

                                    add_appid.Add(appid);
                                }

                                // A missing version, description, updatedAt or update_info leaves
                                // an empty string, which the UI step writes as-is onto an existing
                                // item.
                                if (jobj_release["version"] != null)
                                    version = jobj_release["version"].ToString();

                                if (jobj_release["description"] != null)
                                    description = jobj_release["description"].ToString();

                                if (jobj_release["updatedAt"] != null)
                                    updatedAt = jobj_release["updatedAt"].ToString();

                                if (jobj_release["update_info"] != null)
                                    update_info = jobj_release["update_info"].ToString();

                                String app_path = AppFilesPath + appid + "\\";
                                String file = app_path + "AppInfo.xml";
                                bool appIsInstalled = false;
                                if (File.Exists(file))
                                {
                                    try
                                    {
                                        //若app已安裝在客戶端上，需要將force_update覆蓋
                                        Property<String, String> properties = new Property<string, string>();
                                        // XmlResolver is set to null so the reader resolves no
                                        // external resources while AppInfo.xml is loaded into the
                                        // Property map. The file is rewritten only when FORCE is
                                        // missing or differs from force_update; otherwise it is
                                        // left untouched.
                                        using (XmlTextReader reader = new XmlTextReader(file))
                                        {
                                            reader.XmlResolver = null;
                                            properties.ReadXml(reader);
                                            // The reader is closed before the XmlTextWriter opens
                                            // the same path, so the file is no longer held open by
                                            // the read when the rewrite starts.
                                            reader.Close();

                                            if (!properties.ContainsKey("FORCE") || properties["FORCE"] != force_update)
                                            {
                                                properties["FORCE"] = force_update;

                                                using (XmlTextWriter textWritter = new XmlTextWriter(file, Encoding.UTF8))
                                                {
                                                    textWritter.Formatting = System.Xml.Formatting.Indented;
                                                    properties.WriteXml(textWritter);
                                                    textWritter.Close();
                                                }
                                            }
                                        }
                                        // appIsInstalled becomes true only after a successful
                                        // read, and a successful rewrite if one was needed. An
                                        // unreadable AppInfo.xml leaves it false, so the app is
                                        // handled as not installed, new-app notice included.
                                        appIsInstalled = true;
                                    }
                                    catch (Exception e)
                                    {
                                        // The failure is logged with tag "1", and the app still
                                        // gets its UI step, as an uninstalled app.
                                        Func.SystemLogger(Define.LogStatus.ERROR, this, "[UpdateAppListFromJsonString] 1 " + e.Message + Environment.NewLine + e.StackTrace);
                                    }
                                }


                                // Done is reset before queuing and set in the delegate's finally,
                                // and WaitOne blocks until then. As a result this app's UI work
                                // finishes before the next element is parsed, even when the
                                // delegate throws. The captured values are locals of this
                                // iteration, so each queued step sees its own app's data.
                                Done.Reset();
                                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate
                                {
                                    try
                                    {
                                        // isFind means the id is already shown in either the big
                                        // item list or the management panel. isFind2 means it was
                                        // found in the big item list, and it later decides whether
                                        // CheckVersion runs.
                                        bool isFind = false;
                                        bool isFind2 = false;
                                        AppListItemBig2 temp_item = null;
                                        AppListItemSmall temp_item2 = null;
                                        AppListItemSmall2 temp_item3 = null;

                                        // Null entries in list_appListItemBig2 are skipped. A
                                        // match gets the latest force_update below even if nothing
                                        // else about it changes.
                                        foreach (AppListItemBig2 item in list_appListItemBig2)
                                        {
                                            if (item != null && item.appId == appid)
                                            {
                                                isFind = true;
                                                isFind2 = true;
                                                temp_item = item;
                                                break;
                                            }
                                        }

                                        if (temp_item != null)
                                        {
                                            temp_item.forceUpdate = force_update;
                                        }

                                        // Every child of AppManagement.self.stackPanel is cast to
                                        // AppListItemSmall, so a child of another type throws and
                                        // ends this step in the catch below.
                                        foreach (AppListItemSmall item in AppManagement.self.stackPanel.Children)
                                        {
                                            if (item.appId == appid)
                                            {
                                                isFind = true;
                                                temp_item2 = item;
                                                break;
                                            }
                                        }

                                        if (temp_item2 != null)
                                        {
                                            temp_item2.forceUpdate = force_update;
                                        }

                                        // New items are built only for an id found in neither
                                        // place. The big item gets its tags loaded from the tags
                                        // array, which may be null when the entry has none.
                                        if (!isFind && add_appid.Contains(appid))
                                        {
                                            temp_item = new AppListItemBig2(appid, appname, version, status_code, category, force_update, target_audience);
                                            list_appListItemBig2.Add(temp_item);
                                            temp_item.appTag.appid = appid;
                                            temp_item.appTag.StartLoadTag(jarray_tag);

                                            // The big item goes into AppList3 right away only when
                                            // AppItemOrder is empty. Otherwise the reorder step
                                            // queued after the loop adds every big item in saved
                                            // order.
                                            if (AppItemOrder.Count == 0)
                                            {
                                                AppList3.self.AddAppListItem(temp_item);
                                            }

                                            // A small item is always created and kept in
                                            // list_appListItemSmall. With MainWindowPostfix "4",
                                            // an AppListItemSmall2 is also created.
                                            temp_item2 = new AppListItemSmall(appid, appname, version, status_code, category, force_update, description, updatedAt, update_info);
                                            list_appListItemSmall.Add(temp_item2);

                                            if (MainWindowPostfix == "4")
                                            {
                                                temp_item3 = new AppListItemSmall2(appid, appname, version, status_code, category, force_update, description, updatedAt, update_info);
                                                list_appListItemSmall2.Add(temp_item3);
                                            }

                                            // Only an installed app is placed in the management
                                            // panels and, with MainWindowPostfix "4", given a menu
                                            // item.
                                            if (appIsInstalled)
                                            {
                                                AppManagement.self.AddItem(temp_item2);
                                                if (MainWindowPostfix == "4")
                                                {
                                                    AppManagement2.self.AddItem(temp_item3);
                                                    AddAppMenuItem(appid, appname);
                                                }
                                            }
                                            else
                                            {
                                                // The new-app notice for an uninstalled app appears
                                                // only after the first load, when ShowApps is "1"
                                                // and the common property NewAppAlertMessage is "1"
                                                // (its default). This keeps the initial listing from
                                                // raising one notice per app.
                                                if (!isFirstLoad && ShowApps == "1" && Func.GetAppCommonProperty("NewAppAlertMessage", "1").ToString() == "1")
                                                {
                                                    ShowSystemTrayMessage(Func.GetResource("App.Name", "APP Manager").ToString() + Func.GetAppGlobalPermanentData("Postfix." + Prop.AppCulture, "", false), Func.GetResource("APPM.k916") + " - " + appname, appid, version, true, 0, 0, "", "", "", "", true);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // For a known id, fields are refreshed only when a big
                                            // item was found. A match found only in the management
                                            // panel gets nothing beyond the force_update already
                                            // set.
                                            if (temp_item != null)
                                            {
                                                // Tags are reloaded only for freshly fetched data; a
                                                // cached list leaves the current tags in place.
                                                if (isCache == false)
                                                {
                                                    temp_item.appTag.appid = appid;
                                                    temp_item.appTag.StartLoadTag(jarray_tag);
                                                }

                                                // Name, status, version and target audience are
                                                // refreshed on the big item. The matching panel
                                                // item, if any, also gets the description, update
                                                // date and update info.
                                                temp_item.appName = appname;
                                                temp_item.text.Text = appname;

                                                // Category text is set only when hash_cate_des has
                                                // an entry for category plus the current culture.
                                                // This branch never refills hash_cate_des, so it
                                                // holds whatever a previous CATE pass stored.
                                                if (hash_cate_des.ContainsKey(category + Prop.AppCulture))
                                                {
                                                    temp_item.text_category.Text = hash_cate_des[category + Prop.AppCulture].ToString();
                                                }

                                                temp_item.statusCode = status_code;
                                                temp_item.appNewVersion = version;
                                                temp_item.text_targetAudience.Text = target_audience;

                                                if (temp_item2 != null)
                                                {
                                                    temp_item2.appName = appname;
                                                    temp_item2.text.Text = appname;
                                                    temp_item2.statusCode = status_code;
                                                    temp_item2.appNewVersion = version;
                                                    temp_item2.description = description;
                                                    temp_item2.text.Text = temp_item2.appName;
                                                    temp_item2.text_newVersion.Text = temp_item2.appNewVersion;
                                                    // Keeps the part before the first space and swaps
                                                    // dashes for slashes, so "YYYY-MM-DD hh:mm:ss" shows
                                                    // as "YYYY/MM/DD". An empty updatedAt shows as
                                                    // empty.
                                                    temp_item2.text_updatedAt.Text = updatedAt.Split(' ')[0].Replace("-", "/");
                                                    temp_item2.SetUpdateInfo(update_info, temp_item2.description);
                                                    // CheckVersion is given the listed version only when
                                                    // the id was found in the big item list.
                                                    if (isFind2)
                                                        temp_item2.CheckVersion(version);
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        // The failure is logged with tag "2", and the finally
                                        // still sets Done so the waiting loop resumes.
                                        Func.SystemLogger(Define.LogStatus.ERROR, this, "[UpdateAppListFromJsonString] 2 " + e.Message + Environment.NewLine + e.StackTrace);
                                    }
                                    finally
                                    {
                                        Done.Set();
                                    }
                                }));
                                Done.WaitOne();
                            }
                        }
                    }
                }
                else
                {
                    //Get appIdList
                    rootdict = (json_appIdList.Trim() == "[]") ? new Dictionary<String, JArray> { { "DEL", new JArray() }, { "ADD", new JArray() } } : JsonConvert.DeserializeObject<Dictionary<String, JArray>>(json_appIdList);

                    // The label map is emptied before CATE is read, so categories left out of this
                    // list lose their labels.
                    if (hash_cate_des != null)
                    {
                        hash_cate_des.Clear();
                    }

                    // 讀取所有分類 如果有的話
                    if (rootdict.ContainsKey("CATE"))
                    {
                        foreach (JObject obj in rootdict["CATE"])
                        {
                            // Every property value is cast to string. JSON numbers or booleans
                            // become their text, while a nested object or array makes the cast
                            // throw into the outer catch.
                            Dictionary<string, string> maps = obj.Properties().ToDictionary(p => p.Name, p => (String)p.Value);

                            string id = maps["CATE"];

                            string des = maps["DES"];
                            // DES holds three names split on "|", in en-US, zh-CHT, zh-CHS order.
                            // An empty Chinese part falls back to the English one, so
                            // "Tools|Tools-T|" stores "Tools" for en-US and zh-CHS and "Tools-T"
                            // for zh-CHT. A DES with fewer than three parts throws when indexed
                            // and ends the whole update.
                            string[] names = des.Split('|');

                            // A non-empty AppCategory.k<id> resource takes precedence and is
                            // stored for all three cultures.
                            String display = Func.GetResource("AppCategory.k" + id, "").ToString();
                            if (display != "")
                            {
                                // Keys join the category id and culture name with no separator, so
                                // id "3" gives "3en-US", "3zh-CHT" and "3zh-CHS".
                                hash_cate_des[id + "en-US"] = display;
                                hash_cate_des[id + "zh-CHT"] = display;
                                hash_cate_des[id + "zh-CHS"] = display;
                            }
                            else
                            {
                                hash_cate_des[id + "en-US"] = names[0];
                                hash_cate_des[id + "zh-CHT"] = (names[1] == "") ? names[0] : names[1];
                                hash_cate_des[id + "zh-CHS"] = (names[2] == "") ? names[0] : names[2];
                            }
                        }

                        // Relabeling is queued without waiting and only touches the category rows
                        // of mode "0". The label key is the row's cate plus Prop.AppCulture. A row
                        // whose key is missing throws, and the catch then leaves that row and
                        // every later one with its old text.
                        this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate
                        {
                            try
                            {
                                if (NewAppManager == "0")
                                {
                                    foreach (var item in AppList.self.stackPanel1.Children)
                                    {
                                        AppListCategoryItem item2 = item as AppListCategoryItem;
                                        if (item2 != null)
                                        {
                                            item2.text.Text = hash_cate_des[item2.cate + Prop.AppCulture].ToString();
                                        }
                                    }
                                    foreach (var item in AppList.self.stackPanel2.Children)
                                    {
                                        AppListCategoryItem item2 = item as AppListCategoryItem;
                                        if (item2 != null)
                                        {
                                            item2.text.Text = hash_cate_des[item2.cate + Prop.AppCulture].ToString();
                                        }
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                Func.SystemLogger(Define.LogStatus.ERROR, this, "[UpdateAppListFromJsonString] 1 " + e.Message + Environment.NewLine + e.StackTrace);
                            }
                        }));
                    }

                    // 先刪除已下架的App
                    foreach (JObject o in rootdict["DEL"])
                    {
                        try
                        {
                            Dictionary<string, string> maps = o.Properties().ToDictionary(p => p.Name, p => (String)p.Value);

                            string appid = maps["ID"];
                            string appversion = maps["VER"];
                            string delc = maps["DELC"];       // DELC : "1"表示強制移除App相關檔案，"0"僅僅是將app在list上移除

                            // Only DELC "1" acts in this loop; other values do nothing here. Such
                            // an item leaves the list only through the final removal passes, when
                            // its id is absent from ADD.
                            if (delc == "1")
                            {
                                String app_path = AppFilesPath + appid + "\\";
                                // The id is joined into a path, so the resolved folder must lie
                                // strictly inside AppFilesPath. An id such as "..\other" resolves
                                // outside it, and the entry is skipped without deleting anything.
                                if (!IsPathInsideFolder(AppFilesPath, app_path))
                                {
                                    continue;
                                }
                                // A null map from GetAppInfoMap skips the entry. Otherwise APPDIR,
                                // APPEXE and APPNAME are required, and a missing key throws into
                                // this entry's catch.
                                Property<string, string> properties = AppInfo.GetAppInfoMap(app_path + "AppInfo.xml", this, true);

                                if (properties != null)
                                {
                                    string appexe = app_path + properties["APPDIR"] + "\\" + properties["APPEXE"];
                                    string zip_encode = properties.ContainsKey("ZIPENCODE") ? properties["ZIPENCODE"] : Func.GetAppProperty("AppBinaryEncoding", "UTF8").ToString();
                                    Encoding.GetEncoding(zip_encode);
                                    string process_name = properties["APPNAME"];

                                    // When ProcessRunning returns true the method returns at once.
                                    // The remaining DEL, HIDE and ADD entries, the final passes
                                    // and the finishing calls are all skipped for this call.
                                    if (ProcessRunning(appexe, appid, process_name, true, true) == true)
                                    {
                                        return;
                                    }

                                    // The registry write has its own try, so a missing UID or a
                                    // registry error is logged without stopping the folder
                                    // deletion that follows.
                                    try
                                    {
                                        string uid = properties["UID"];
                                        Func.WriteRegistry(uid, "temp");
                                    }
                                    catch (Exception e)
                                    {
                                        Func.SystemLogger(Define.LogStatus.ERROR, this, "[UpdateAppListFromJsonString] 2 " + e.Message + Environment.NewLine + e.StackTrace);
                                    }

                                    Func.SystemLogger(Define.LogStatus.INFO, this, "App下架，並且設定強制移除App " + appid);
                                    // The folder is deleted only if it still exists. The matching
                                    // AppListItem rows are then collected and removed from
                                    // stackPanel1 in a second loop, so Children is not changed
                                    // while it is being enumerated.
                                    if (Directory.Exists(app_path))
                                    {
                                        DeleteDirectory(app_path, this);
                                    }

                                    List<AppListItem> remove_childrens = new List<AppListItem>();
                                    foreach (var item in AppList.self.stackPanel1.Children)
                                    {
                                        AppListItem item2 = item as AppListItem;
                                        if (item2 != null && item2.appId == appid)
                                        {
                                            remove_childrens.Add(item2);
                                        }
                                    }
                                    foreach (AppListItem item in remove_childrens)
                                    {
                                        AppList.self.stackPanel1.Children.Remove(item);
                                    }

                                    // The removal is recorded as a "REMOTE DEL" action with the
                                    // login id, app id, listed version and AppRegions.
                                    LogMemberAction logMemberAction = new LogMemberAction();
                                    logMemberAction.LogAction(login_id, appid, appversion, AppRegions, "REMOTE DEL");
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            Func.SystemLogger(Define.LogStatus.ERROR, this, "[UpdateAppListFromJsonString] 3 " + e.Message + Environment.NewLine + e.StackTrace);
                        }
                    }

                    // 移除棄用 App 的桌面捷徑
                    if (rootdict.ContainsKey("HIDE"))
                    {
                        // Each HIDE entry with a NAME deletes <desktop>\NAME.lnk if that file
                        // exists, and entries without NAME are skipped. The resolved path must
                        // stay inside the desktop folder, so a NAME like "..\x" is ignored. Each
                        // entry has its own try.
                        foreach (JObject o in rootdict["HIDE"])
                        {
                            try
                            {
                                Dictionary<string, string> obj_dict = o.Properties().ToDictionary(p => p.Name, p => (String)p.Value);
                                if (obj_dict.ContainsKey("NAME"))
                                {
                                    String desktop_path = Environment.GetFolderPath(Environment.SpecialFolder.Desktop).ToString();
                                    String shortcut_path = desktop_path + "\\" + obj_dict["NAME"] + ".lnk";
                                    if (IsPathInsideFolder(desktop_path, shortcut_path) && File.Exists(shortcut_path))
                                    {
                                        File.Delete(shortcut_path);
                                    }
                                }

                            }
                            catch (Exception e)
                            {
                                Func.SystemLogger(Define.LogStatus.ERROR, this, e.Message + Environment.NewLine + e.StackTrace);
                            }
                        }
                    }

                    // list_controller is emptied here and refilled on the dispatcher with the ids
                    // of the controller entries found in ADD.
                    list_controller.Clear();

                    // ID is added to add_appid before the other required keys (NAME, VER, CATE,
                    // TIME, STATUS) are read. An entry missing one of those is logged, yet its
                    // existing item survives the removal pass. FORCE is optional and defaults to
                    // "0".
                    foreach (JObject o in rootdict["ADD"])
                    {
                        try
                        {
                            Dictionary<string, string> dict = o.Properties().ToDictionary(p => p.Name, p => (String)p.Value);

                            add_appid.Add(dict["ID"]);
                            String appid = dict["ID"];
                            String appname = dict["NAME"];
                            String appversion = dict["VER"];
                            String category = dict["CATE"];
                            String time = dict["TIME"];
                            String status = dict["STATUS"];

                            String force_update = dict.ContainsKey("FORCE") ? dict["FORCE"] : "0";

                            // A negative CATE marks a controller rather than an app: "-1" goes
                            // down this path, while "3" continues below. A non-numeric CATE makes
                            // int.Parse throw into this entry's catch. Controller entries end with
                            // continue, so they never reach the app list UI.
                            if (int.Parse(category) < 0)
                            {
                                Done.Reset();
                                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate
                                {
                                    try
                                    {
                                        // list_controller and hash_controllerVersion are written
                                        // on the dispatcher. Because list_controller was cleared
                                        // above, after the loop it holds only this list's
                                        // controllers.
                                        list_controller.Add(appid);
                                        hash_controllerVersion[appid] = appversion;

                                        bool isDownload = false;
                                        bool isFirstDownload = true;
                                        String new_ver = hash_controllerVersion[appid].ToString();
                                        String local_ver = "";

                                        // A missing controller folder means a first download. An
                                        // existing one is downloaded again only when
                                        // CompareVersion(new_ver, local_ver) returns true, and
                                        // then isFirstDownload is false.
                                        String controller_app_path = controllerPath + appid + "\\";

                                        if (!Directory.Exists(controller_app_path))
                                        {
                                            isDownload = true;
                                            isFirstDownload = true;
                                        }
                                        else
                                        {
                                            // local_ver comes from VERSION in SettingInfo.xml and
                                            // stays "" when GetAppInfoMap returns null.
                                            Property<string, string> properties = AppInfo.GetAppInfoMap(controller_app_path + "SettingInfo.xml", this, false);

                                            if (properties != null)
                                            {
                                                local_ver = properties["VERSION"];
                                            }

                                            if (CompareVersion(new_ver, local_ver) == true)
                                            {
                                                isDownload = true;
                                                isFirstDownload = false;
                                            }
                                        }

                                        if (isDownload)
                                        {
                                            //開啟視窗
                                            DownloadingApp window = new DownloadingApp(appid, appname, local_ver, time, status, category, false, isFirstDownload);
                                            // The window is owned by the main window, and the
                                            // failure, download and install handlers are all
                                            // attached before StartDownload is called.
                                            window.Owner = Prop.MainWindow;
                                            window.OnFailedEvent += new DownloadingApp.DownloadFailedDelegate(downloadingWindow_OnFailedEvent);
                                            window.OnDownloadCompletedEvent += new DownloadingApp.DownloadCompletedDelegate(downloadingWindow_OnDownloadCompletedEvent);
                                            window.OnInstalledCompletedEvent += new DownloadingApp.InstalledCompletedDelegate(downloadingWindow_OnInstalledCompletedEvent);
                                            window.StartDownload();
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        Func.SystemLogger(Define.LogStatus.ERROR, this, "[UpdateAppListFromJsonString] 4 " + e.Message + Environment.NewLine + e.StackTrace);
                                    }
                                    finally
                                    {
                                        Done.Set();
                                    }
                                }));

                                // The loop waits for the download setup to finish on the
                                // dispatcher, then skips the app handling for this entry.
                                Done.WaitOne();
                                continue;
                            }

                            // Same FORCE sync as in the array format. AppInfo.xml is read with no
                            // resolver and rewritten only when FORCE is missing or differs. A read
                            // failure leaves the app treated as not installed.
                            String app_path = AppFilesPath + appid + "\\";
                            String file = app_path + "AppInfo.xml";
                            bool appIsInstalled = false;
                            if (File.Exists(file))
                            {
                                try
                                {
                                    //若app已安裝在客戶端上，需要將force_update覆蓋
                                    Property<String, String> properties = new Property<string, string>();
                                    XmlTextReader reader = new XmlTextReader(file);
                                    reader.XmlResolver = null;
                                    properties.ReadXml(reader);
                                    // The reader is closed before the writer opens the same path.
                                    reader.Close();

                                    if (!properties.ContainsKey("FORCE") || properties["FORCE"] != force_update)
                                    {
                                        properties["FORCE"] = force_update;

                                        using (XmlTextWriter textWritter = new XmlTextWriter(file, Encoding.UTF8))
                                        {
                                            textWritter.Formatting = System.Xml.Formatting.Indented;
                                            properties.WriteXml(textWritter);
                                            textWritter.Close();
                                        }
                                    }
                                    appIsInstalled = true;
                                }
                                catch (Exception e)
                                {
                                    Func.SystemLogger(Define.LogStatus.ERROR, this, e.Message + Environment.NewLine + e.StackTrace);
                                }
                            }


                            // As in the array format, this step is queued and awaited through
                            // Done, and the finally releases the loop even on failure.
                            Done.Reset();
                            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate
                            {
                                try
                                {
                                    // In mode "0", new installed apps go into stackPanel1 and the
                                    // others into stackPanel2, each grouped under category header
                                    // rows. A header missing from a panel is appended to that
                                    // panel only, and it is collapsed when AppCategoryOrder is
                                    // empty. Its label comes from hash_cate_des; a missing key
                                    // throws and abandons this entry's step.
                                    if (NewAppManager == "0")
                                    {
                                        //檢查AppList有沒有該category
                                        bool find_cate1 = false;
                                        // Headers match on AppListCategoryItem.cate equal to the
                                        // CATE string, so "3" and "03" count as different
                                        // categories.
                                        foreach (var item in AppList.self.stackPanel1.Children)
                                        {
                                            var cateItem = item as AppListCategoryItem;
                                            if (cateItem != null && cateItem.cate == category)
                                            {
                                                find_cate1 = true;
                                                break;
                                            }
                                        }

                                        bool find_cate2 = false;
                                        foreach (var item in AppList.self.stackPanel2.Children)
                                        {
                                            var cateItem = item as AppListCategoryItem;
                                            if (cateItem != null && cateItem.cate == category)
                                            {
                                                find_cate2 = true;
                                                break;
                                            }
                                        }

                                        if (!find_cate1)
                                        {
                                            AppListCategoryItem cateItem = new AppListCategoryItem();
                                            cateItem.cate = category;
                                            cateItem.text.Text = hash_cate_des[category + Prop.AppCulture].ToString();
                                            if (AppCategoryOrder == "")
                                            {
                                                cateItem.Visibility = Visibility.Collapsed;
                                            }
                                            AppList.self.stackPanel1.Children.Add(cateItem);
                                        }

                                        if (!find_cate2)
                                        {
                                            AppListCategoryItem cateItem = new AppListCategoryItem();
                                            cateItem.cate = category;
                                            cateItem.text.Text = hash_cate_des[category + Prop.AppCulture].ToString();
                                            if (AppCategoryOrder == "")
                                            {
                                                cateItem.Visibility = Visibility.Collapsed;
                                            }
                                            AppList.self.stackPanel2.Children.Add(cateItem);
                                        }
                                    }

                                    // With NewAppManager "1", the big item list and
                                    // list_appListItemSmall are searched; otherwise the two
                                    // AppList panels are searched. isFind2 marks a hit in the
                                    // first place searched, the big item list or stackPanel1. Only
                                    // that kind of hit later runs CheckVersion, and every found
                                    // item gets the entry's force_update.
                                    bool isFind = false;
                                    bool isFind2 = false;
                                    AppListItem temp_item = null;
                                    AppListItemBig temp_item0 = null;
                                    AppListItemBig2 temp_item02 = null;
                                    AppListItemSmall temp_item1 = null;
                                    AppListItemSmall2 temp_item2 = null;

                                    if (NewAppManager == "1")
                                    {
                                        foreach (AppListItemBig item in list_appListItemBig)
                                        {
                                            if (item != null && item.appId == dict["ID"])
                                            {
                                                isFind = true;
                                                isFind2 = true;
                                                temp_item0 = item;
                                                break;
                                            }
                                        }

                                        if (temp_item0 != null)
                                        {
                                            temp_item0.forceUpdate = force_update;
                                        }

                                        foreach (var item in list_appListItemSmall)
                                        {
                                            AppListItemSmall item2 = item as AppListItemSmall;
                                            if (item2.appId == dict["ID"])
                                            {
                                                isFind = true;
                                                temp_item1 = item2;
                                                break;
                                            }
                                        }

                                        if (temp_item1 != null)
                                        {
                                            temp_item1.forceUpdate = force_update;
                                        }
                                    }
                                    else if (NewAppManager == "2")
                                    {
                                        foreach (AppListItemBig2 item in list_appListItemBig2)
                                        {
                                            if (item != null && item.appId == dict["ID"])
                                            {
                                                isFind = true;
                                                isFind2 = true;
                                                temp_item02 = item;
                                                break;
                                            }
                                        }

                                        if (temp_item02 != null)
                                        {
                                            temp_item02.forceUpdate = force_update;
                                        }

                                        foreach (AppListItemSmall item in AppManagement.self.stackPanel.Children)
                                        {
                                            if (item.appId == dict["ID"])
                                            {
                                                isFind = true;
                                                temp_item1 = item;
                                                break;
                                            }
                                        }

                                        if (temp_item1 != null)
                                        {
                                            temp_item1.forceUpdate = force_update;
                                        }
                                    }
                                    else
                                    {
                                        // If the id sits in both panels, the stackPanel2 row
                                        // replaces the stackPanel1 match in temp_item, while
                                        // isFind2 stays true from the first loop.
                                        foreach (var item in AppList.self.stackPanel1.Children)
                                        {
                                            AppListItem item2 = item as AppListItem;
                                            if (item2 != null && item2.appId == dict["ID"])
                                            {
                                                isFind = true;
                                                isFind2 = true;
                                                temp_item = item2;
                                                break;
                                            }
                                        }

                                        foreach (var item in AppList.self.stackPanel2.Children)
                                        {
                                            AppListItem item2 = item as AppListItem;
                                            if (item2 != null && item2.appId == dict["ID"])
                                            {
                                                isFind = true;
                                                temp_item = item2;
                                                break;
                                            }
                                        }

                                        if (temp_item != null)
                                        {
                                            temp_item.forceUpdate = force_update;
                                        }
                                    }

                                    if (!isFind)
                                    {
                                        String status_code = "12";
                                        if (dict.ContainsKey("STATUS"))
                                        {
                                            status_code = dict["STATUS"];
                                        }

                                        if (NewAppManager == "1")
                                        {
                                            // Mode "1" creates a big item only for an installed
                                            // app, placed in AppList2 right away only when
                                            // AppItemOrder is empty. The small item is always
                                            // created and always added to the management panel,
                                            // with DES as its description and TIME as its update
                                            // time. MainWindowPostfix "4" adds a second small item
                                            // and a menu item.
                                            if (appIsInstalled)
                                            {
                                                temp_item0 = new AppListItemBig(dict["ID"], dict["NAME"], dict["VER"], status_code, dict["CATE"], force_update);
                                                list_appListItemBig.Add(temp_item0);
                                                if (AppItemOrder.Count == 0)
                                                {
                                                    AppList2.self.AddAppListItem(temp_item0);
                                                }
                                            }

                                            temp_item1 = new AppListItemSmall(dict["ID"], dict["NAME"], dict["VER"], status_code, dict["CATE"], force_update, dict.ContainsKey("DES") ? dict["DES"] : "", time, "");
                                            list_appListItemSmall.Add(temp_item1);

                                            AppManagement.self.AddItem(temp_item1);

                                            if (MainWindowPostfix == "4")
                                            {
                                                temp_item2 = new AppListItemSmall2(dict["ID"], dict["NAME"], dict["VER"], status_code, dict["CATE"], force_update, dict.ContainsKey("DES") ? dict["DES"] : "", time, "");
                                                list_appListItemSmall2.Add(temp_item2);
                                                AppManagement2.self.AddItem(temp_item2);
                                                AddAppMenuItem(appid, appname);
                                            }

                                            if (!appIsInstalled)
                                            {
                                                if (!isFirstLoad && ShowApps == "1" && Func.GetAppCommonProperty("NewAppAlertMessage", "1").ToString() == "1")
                                                {
                                                    ShowSystemTrayMessage(Func.GetResource("App.Name", "APP Manager").ToString() + Func.GetAppGlobalPermanentData("Postfix." + Prop.AppCulture, "", false), Func.GetResource("APPM.k916") + " - " + dict["NAME"], dict["ID"], dict["VER"], true, 0, 0, "", "", "", "", true);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Other modes build an AppListItem. Its rect is hidden
                                            // when there is no category order. Statuses "06" and
                                            // "08" get ItemHighLightBorderStyle2, and every other
                                            // status gets ItemHighLightBorderStyle1.
                                            temp_item = new AppListItem(dict["ID"], dict["NAME"], dict["VER"], status_code, dict["CATE"], force_update);
                                            if (AppCategoryOrder == "")
                                            {
                                                temp_item.rect.Visibility = Visibility.Collapsed;
                                            }
                                            if (status_code == "06" || status_code == "08")
                                            {
                                                temp_item.border_highlight.Style = Func.GetResource("ItemHighLightBorderStyle2") as Style;
                                            }
                                            else
                                            {
                                                temp_item.border_highlight.Style = Func.GetResource("ItemHighLightBorderStyle1") as Style;
                                            }

                                            // The new row is inserted right after its category
                                            // header, so the latest insert comes first: a header H
                                            // holding A becomes H, B, A after B is added. If no
                                            // header for the category exists, the row is not added
                                            // to the panel. The header becomes visible only when
                                            // AppCategoryOrder is non-empty.
                                            if (appIsInstalled)
                                            {
                                                foreach (var item in AppList.self.stackPanel1.Children)
                                                {
                                                    var cateItem = item as AppListCategoryItem;
                                                    if (cateItem != null && cateItem.cate == category)
                                                    {
                                                        if (AppCategoryOrder != "")
                                                        {
                                                            cateItem.Visibility = Visibility.Visible;
                                                        }
                                                        AppList.self.stackPanel1.Children.Insert(AppList.self.stackPanel1.Children.IndexOf(cateItem) + 1, temp_item);
                                                        break;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                foreach (var item in AppList.self.stackPanel2.Children)
                                                {
                                                    var cateItem = item as AppListCategoryItem;
                                                    if (cateItem != null && cateItem.cate == category)
                                                    {
                                                        if (AppCategoryOrder != "")
                                                        {
                                                            cateItem.Visibility = Visibility.Visible;
                                                        }
                                                        AppList.self.stackPanel2.Children.Insert(AppList.self.stackPanel2.Children.IndexOf(cateItem) + 1, temp_item);
                                                        break;
                                                    }
                                                }

                                                // An uninstalled row also raises the new-app notice
                                                // under the same conditions as the array format. It
                                                // shows the beta image only for "06" and "08".
                                                if (!isFirstLoad && ShowApps == "1" && Func.GetAppCommonProperty("NewAppAlertMessage", "1").ToString() == "1")
                                                {
                                                    ShowSystemTrayMessage(Func.GetResource("App.Name", "APP Manager").ToString() + Func.GetAppGlobalPermanentData("Postfix." + Prop.AppCulture, "", false), Func.GetResource("APPM.k916") + " - " + dict["NAME"], dict["ID"], dict["VER"], true, 0, 0, "", "", "", "", true);
                                                }

                                                if (status_code == "06" || status_code == "08")
                                                {
                                                    temp_item.image_beta.Visibility = Visibility.Visible;
                                                }
                                                else
                                                {
                                                    temp_item.image_beta.Visibility = Visibility.Collapsed;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // For a known id in mode "1", name, status, version,
                                        // description and update date are refreshed on both the
                                        // big and the small item, but only when a big item was
                                        // found. SetUpdateInfo is given an empty update info along
                                        // with the description.
                                        if (NewAppManager == "1")
                                        {
                                            if (temp_item0 != null)
                                            {
                                                temp_item0.appName = dict["NAME"];
                                                temp_item0.text.Text = dict["NAME"];
                                                String status_code = "12";
                                                if (dict.ContainsKey("STATUS"))
                                                {
                                                    status_code = dict["STATUS"];
                                                }

                                                temp_item0.statusCode = status_code;
                                                temp_item0.appNewVersion = dict["VER"];

                                                temp_item1.appName = dict["NAME"];
                                                temp_item1.text.Text = dict["NAME"];
                                                temp_item1.statusCode = status_code;
                                                temp_item1.appNewVersion = dict["VER"];
                                                temp_item1.description = dict.ContainsKey("DES") ? dict["DES"] : "";
                                                temp_item1.text.Text = temp_item1.appName;
                                                temp_item1.text_newVersion.Text = temp_item1.appNewVersion;
                                                // Same date trimming as above: the part before the
                                                // first space, with dashes turned into slashes.
                                                temp_item1.text_updatedAt.Text = time.Split(' ')[0].Replace("-", "/");
                                                temp_item1.SetUpdateInfo("", temp_item1.description);
                                                if (isFind2)
                                                    temp_item1.CheckVersion(dict["VER"]);
                                            }
                                        }
                                        else
                                        {
                                            // Mode "0" refreshes the matched row and reapplies the
                                            // highlight style and beta image from the new status.
                                            // A status that moves between "06"/"08" and anything
                                            // else therefore changes the row's look.
                                            if (temp_item != null)
                                            {
                                                temp_item.appName = dict["NAME"];
                                                temp_item.text.Text = dict["NAME"];

                                                String status_code = "12";
                                                if (dict.ContainsKey("STATUS"))
                                                {
                                                    status_code = dict["STATUS"];
                                                }

                                                temp_item.statusCode = status_code;
                                                temp_item.appNewVersion = dict["VER"];

                                                if (status_code == "06" || status_code == "08")
                                                {
                                                    temp_item.border_highlight.Style = Func.GetResource("ItemHighLightBorderStyle2") as Style;
                                                    temp_item.image_beta.Visibility = Visibility.Visible;
                                                }
                                                else
                                                {
                                                    temp_item.border_highlight.Style = Func.GetResource("ItemHighLightBorderStyle1") as Style;
                                                    temp_item.image_beta.Visibility = Visibility.Collapsed;
                                                }

                                                // CheckVersion runs only when the id was found in
                                                // stackPanel1.
                                                if (isFind2)
                                                    temp_item.CheckVersion(dict["VER"]);
                                            }
                                        }
                                    }
                                }
                                catch (Exception e)
                                {
                                    Func.SystemLogger(Define.LogStatus.ERROR, this, e.Message + Environment.NewLine + e.StackTrace);
                                }
                                finally
                                {
                                    Done.Set();
                                }
                            }));
                            Done.WaitOne();
                        }
                        catch (Exception e)
                        {
                            Func.SystemLogger(Define.LogStatus.ERROR, this, e.Message + Environment.NewLine + e.StackTrace);
                        }
                    }
                }

                // The reorder steps are queued without waiting. The Dispatcher runs same-priority
                // work in order, so they follow everything queued above.
                if (NewAppManager == "1")
                {
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate
                    {
                        // 移動AppItemBig到指定的順序位置
                        if (AppItemOrder.Count > 0)
                        {
                            // Big items named in AppItemOrder are insertion-sorted by their index
                            // there, and the rest follow in their current order. With order [C, A]
                            // and items A, B, C: A goes in first, B is set aside, and C (index 0)
                            // is inserted before A (index 1), giving C, A, B.
                            List<AppListItemBig> _list_app_layout1 = new List<AppListItemBig>();
                            List<AppListItemBig> _list_app_layout2 = new List<AppListItemBig>();

                            foreach (AppListItemBig item in list_appListItemBig)
                            {
                                if (AppItemOrder.IndexOf(item.appId) >= 0)
                                {
                                    if (_list_app_layout1.Count > 0)
                                    {
                                        bool isInsert = false;
                                        foreach (AppListItemBig item2 in _list_app_layout1)
                                        {
                                            int idx1 = AppItemOrder.IndexOf(item.appId);
                                            int idx2 = AppItemOrder.IndexOf(item2.appId);
                                            if (idx1 < idx2)
                                            {
                                                _list_app_layout1.Insert(_list_app_layout1.IndexOf(item2), item);
                                                isInsert = true;
                                                break;
                                            }
                                        }

                                        if (!isInsert)
                                        {
                                            _list_app_layout1.Add(item);
                                        }
                                    }
                                    else
                                    {
                                        _list_app_layout1.Add(item);
                                    }
                                }
                                else
                                {
                                    _list_app_layout2.Add(item);
                                }
                            }

                            _list_app_layout1.AddRange(_list_app_layout2);
                            // The sorted list replaces list_appListItemBig, and every item is
                            // passed to AppList2.AddAppListItem in that order.
                            list_appListItemBig = _list_app_layout1;

                            foreach (AppListItemBig item in list_appListItemBig)
                            {
                                AppList2.self.AddAppListItem(item);
                            }
                        }
                        // SaveAppItemOrder runs whether or not any saved order existed.
                        SaveAppItemOrder();
                    }));
                }
                else if (NewAppManager == "2")
                {
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate
                    {
                        // 移動AppItemBig2到指定的順序位置
                        if (AppItemOrder.Count > 0)
                        {
                            // Same ordering for the "2" format's big items, which are then handed
                            // to AppList3.
                            List<AppListItemBig2> _list_app_layout1 = new List<AppListItemBig2>();
                            List<AppListItemBig2> _list_app_layout2 = new List<AppListItemBig2>();

                            foreach (AppListItemBig2 item in list_appListItemBig2)
                            {
                                if (AppItemOrder.IndexOf(item.appId) >= 0)
                                {
                                    if (_list_app_layout1.Count > 0)
                                    {
                                        bool isInsert = false;
                                        foreach (AppListItemBig2 item2 in _list_app_layout1)
                                        {
                                            int idx1 = AppItemOrder.IndexOf(item.appId);
                                            int idx2 = AppItemOrder.IndexOf(item2.appId);
                                            if (idx1 < idx2)
                                            {
                                                _list_app_layout1.Insert(_list_app_layout1.IndexOf(item2), item);
                                                isInsert = true;
                                                break;
                                            }
                                        }

                                        if (!isInsert)
                                        {
                                            _list_app_layout1.Add(item);
                                        }
                                    }
                                    else
                                    {
                                        _list_app_layout1.Add(item);
                                    }
                                }
                                else
                                {
                                    _list_app_layout2.Add(item);
                                }
                            }

                            _list_app_layout1.AddRange(_list_app_layout2);
                            list_appListItemBig2 = _list_app_layout1;

                            foreach (AppListItemBig2 item in list_appListItemBig2)
                            {
                                AppList3.self.AddAppListItem(item);
                            }
                        }
                        SaveAppItemOrder();
                    }));
                }

                if (NewAppManager == "1")
                {
                    // Each removal pass loops over a ToList snapshot, so items can be removed
                    // while looping. A big item whose id is not in add_appid is removed from
                    // AppList2. A management item is removed only when its id is absent and its
                    // btn_cancel is not visible.
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate
                    {
                        try
                        {
                            foreach (AppListItemBig item in list_appListItemBig.Cast<AppListItemBig>().ToList<AppListItemBig>())
                            {
                                if (add_appid.Contains(item.appId) == false)
                                {
                                    AppList2.self.RemoveAppListItem(item.appId);
                                }
                            }

                            foreach (AppListItemSmall item in AppManagement.self.stackPanel.Children.Cast<AppListItemSmall>().ToList<AppListItemSmall>())
                            {
                                if (add_appid.Contains(item.appId) == false && item.btn_cancel.Visibility != Visibility.Visible)
                                {
                                    AppManagement.self.RemoveItem(item);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            Func.SystemLogger(Define.LogStatus.ERROR, this, e.Message + Environment.NewLine + e.StackTrace);
                        }
                    }));
                }
                else if (NewAppManager == "2")
                {
                    // The "2" removal works the same way against AppList3. With MainWindowPostfix
                    // "4" it also clears the second management panel and each removed app's menu
                    // item.
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate
                    {
                        try
                        {
                            foreach (AppListItemBig2 item in list_appListItemBig2.Cast<AppListItemBig2>().ToList<AppListItemBig2>())
                            {
                                if (add_appid.Contains(item.appId) == false)
                                {
                                    AppList3.self.RemoveAppListItem(item.appId);
                                }
                            }

                            foreach (AppListItemSmall item in AppManagement.self.stackPanel.Children.Cast<AppListItemSmall>().ToList<AppListItemSmall>())
                            {
                                if (add_appid.Contains(item.appId) == false && item.btn_cancel.Visibility != Visibility.Visible)
                                {
                                    AppManagement.self.RemoveItem(item);
                                }
                            }

                            if (MainWindowPostfix == "4")
                            {
                                foreach (AppListItemSmall2 item in AppManagement2.self.stackPanel.Children.Cast<AppListItemSmall2>().ToList<AppListItemSmall2>())
                                {
                                    if (add_appid.Contains(item.appId) == false && item.btn_cancel.Visibility != Visibility.Visible)
                                    {
                                        AppManagement2.self.RemoveItem(item);
                                        self.RemoveAppMenuItem(item.appId);
                                    }
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            Func.SystemLogger(Define.LogStatus.ERROR, this, e.Message + Environment.NewLine + e.StackTrace);
                        }
                    }));
                }
                else
                {
                    // In mode "0", each panel gets its own queued step that removes the
                    // AppListItem rows not in add_appid. The rows are collected first so Children
                    // is not changed during enumeration, and category header rows stay in place.
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate
                    {
                        try
                        {
                            List<AppListItem> remove_childrens = new List<AppListItem>();
                            foreach (var item in AppList.self.stackPanel1.Children)
                            {
                                AppListItem item2 = item as AppListItem;
                                if (item2 != null && add_appid.Contains(item2.appId) == false)
                                {
                                    remove_childrens.Add(item2);
                                }
                            }
                            foreach (AppListItem item in remove_childrens)
                            {
                                AppList.self.stackPanel1.Children.Remove(item);
                            }
                        }
                        catch (Exception e)
                        {
                            Func.SystemLogger(Define.LogStatus.ERROR, this, e.Message + Environment.NewLine + e.StackTrace);
                        }
                    }));

                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate
                    {
                        try
                        {
                            List<AppListItem> remove_childrens = new List<AppListItem>();
                            foreach (var item in AppList.self.stackPanel2.Children)
                            {
                                AppListItem item2 = item as AppListItem;
                                if (item2 != null && add_appid.Contains(item2.appId) == false)
                                {
                                    remove_childrens.Add(item2);
                                }
                            }
                            foreach (AppListItem item in remove_childrens)
                            {
                                AppList.self.stackPanel2.Children.Remove(item);
                            }
                        }
                        catch (Exception e)
                        {
                            Func.SystemLogger(Define.LogStatus.ERROR, this, e.Message + Environment.NewLine + e.StackTrace);
                        }
                    }));
                }

                // These run right after the queue calls, without waiting for the reorder and
                // removal steps. Clearing isFirstLoad enables new-app notices on later calls.
                // After m_hasLoadedAppId is set, "LoadAppsIdFromServerFinished" is sent to all
                // before UpdateAppList and UpdateControllerList run.
                isFirstLoad = false;
                m_hasLoadedAppId = true;
                Func.SendMessage(this, Define.MessageType.TO_ALL, "", "LoadAppsIdFromServerFinished");

                UpdateAppList();
                UpdateControllerList();

            }
            catch (Exception e)
            {
                // The stored list text is appended so a logged failure can be matched to its
                // input.
                Func.SystemLogger(Define.LogStatus.ERROR, this, e.Message + Environment.NewLine + e.StackTrace + " app list data = " + json_appIdList);
            }
        }

        /// <summary>
        /// Resolves both paths and accepts path only when it lies strictly below baseFolder,
        /// comparing case-insensitively. The base gets exactly one trailing separator, so "D:\Apps"
        /// and "D:\Apps\" behave alike and a sibling such as "D:\AppsOld\x" fails the prefix test.
        /// The folder itself fails the length test. With base "D:\Apps", "D:\Apps\a1\" is accepted,
        /// while "D:\Apps\..\x\" resolves to "D:\x\" and is rejected. A null or empty base means
        /// the current directory.
        /// </summary>
        private static bool IsPathInsideFolder(string baseFolder, string path)
        {
            string root = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(path);
            return full.Length > root.Length && full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
    }
}
