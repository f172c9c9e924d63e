/*
 * Downloads and installs asset-bundle patches as a chain of Unity coroutines started on the
 * MonoBehaviour passed to the constructor. ProcessPatch asks the patch service for a status.
 * ProcessApplyPatch then either checks the local install against each zip's saved list file, or
 * fetches the patch list, asks the user, and downloads and unzips each archive into
 * AssetBundleLoader.DataPath. Steps report failure only by setting the shared _patchResultCode,
 * and callers check that field after each yielded sub-step and stop at the first non-Ok value.
 * Progress and status text go to the loading screen manager, and the major version and file-set
 * number are written to PlayerPrefs only after an update succeeds.
 */
#define PATCH_LOGGING

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Core;
using Core.Utility;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// Keeps no downloaded data between runs: Reset clears the per-run fields at the start of each
/// ProcessPatch, and Dispose only drops the scene reference.
/// </summary>
public class PatchManager : IDisposable
{
    /// <summary>
    /// One zip from the server's patch list plus its local state. FileSize is the expected byte
    /// count of the zip itself and is compared with both an archived copy and a fresh download.
    /// </summary>
    private sealed class PatchFileInfo
    {
        public string FileName;
        public uint FileSize;
        public string FileUrl;
        public PatchFileStatus FileStatus;

        /// <summary>
        /// Null means the whole zip is extracted. Once validation finds a missing or wrong-sized
        /// bundle, only the names added here are written out, although the zip's list file is still
        /// written.
        /// </summary>
        private HashSet<string> _filesToExtract;

        public void AddFilesToExtract(string fileName)
        {
            if (_filesToExtract == null)
            {
                _filesToExtract = new HashSet<string>();
            }
            _filesToExtract.Add(fileName);
        }

        /// <summary>
        /// Example: a zip with no set passes every entry, while a zip where only a.unity3d failed
        /// validation passes a.unity3d and rejects b.unity3d.
        /// </summary>
        public bool ShouldExtract(string fileName)
        {
            return _filesToExtract == null || _filesToExtract.Contains(fileName);
        }
    }

    /// <summary>
    /// Pairs a list entry with its 1-based position, shown as "n of count" on the loading screen,
    /// and with the open zip stream. The loop in ProcessDownloadAndExtractFiles owns Data and
    /// disposes it.
    /// </summary>
    private sealed class PatchFile
    {
        public int Index;
        public PatchFileInfo Info;
        public Stream Data;
    }

    /// <summary>
    /// Unknown is the state before validation, which moves each checked entry to one of the other
    /// three. The download loop skips Extracted entries.
    /// </summary>
    private enum PatchFileStatus
    {
        Unknown,
        NeedToDownload,
        Downloaded,
        Extracted
    }

    /// <summary>
    /// Ok is zero and every failure is negative. Error and any value not listed in
    /// ShowUpdateFailMessage fall back to its generic message.
    /// </summary>
    private enum PatchResultCode
    {
        Ok = 0,
        UserCancel = -1,
        Error = -2,
        NetworkError = -3,
        ServerError = -4,
        FileError = -5,
        ZipFileError = -6,
        ValidationError = -7
    }

    /// <summary>
    /// The archive folder sits inside the bundle data folder, so the major-version wipe in
    /// ProcessPrepareFileDownload deletes archived zips too.
    /// </summary>
    public static string DownloadPath
    {
        get
        {
            return AssetBundleLoader.DataPath + "Archive/";
        }
    }

    /// <summary>
    /// Set to Fail at the start of each ProcessPatch. It becomes Ok only on the early exits or
    /// after a successful update, and takes the server's code for any other patch state.
    /// </summary>
    public PatchStatusCode Status { get; private set; }

    private MonoBehaviour _sceneObject;
    private int _fileSetNo;
    private PatchResultCode _patchResultCode;
    private string _majorPatchVersion;

    public PatchManager(MonoBehaviour sceneObject)
    {
        _sceneObject = sceneObject;
    }

    /// <summary>
    /// Clears what an earlier run left behind, so a second ProcessPatch on the same instance starts
    /// without an old error code, file-set number or major version.
    /// </summary>
    private void Reset()
    {
        _fileSetNo = 0;
        _patchResultCode = PatchResultCode.Ok;
        _majorPatchVersion = null;
    }

    /// <summary>
    /// Picks a localized message by result code, with ZipFileError and FileError sharing one text.
    /// The caller waits on the returned handle until the box is hidden.
    /// </summary>
    private static UiDialogHandle ShowUpdateFailMessage(PatchResultCode code)
    {
        string message = Nls.Str("업데이트에 실패했습니다.");
        switch (code)
        {
            case PatchResultCode.UserCancel:
                message = Nls.Str("업데이트를 취소했습니다.");
                break;
            case PatchResultCode.NetworkError:
                message = Nls.Str("네트워크 오류가 발생했습니다.");
                break;
            case PatchResultCode.ServerError:
                message = Nls.Str("서버에서 업데이트 정보를 받지 못했습니다.");
                break;
            case PatchResultCode.ZipFileError:
            case PatchResultCode.FileError:
                message = Nls.Str("용량이 부족하거나 파일 관련 오류가 발생했습니다.");
                break;
            case PatchResultCode.ValidationError:
                message = Nls.Str("파일 다운로드에 실패했습니다.");
                break;
        }
        return UiMessageBox.ShowMessageBox(message, Nls.Str("업데이트 실패"));
    }

    /// <summary>
    /// Top-level coroutine: callers start it and read Status afterwards, because failures show up
    /// only there and in the dialogs it displays.
    /// </summary>
    public IEnumerator ProcessPatch()
    {
        Status = PatchStatusCode.Fail;

        if (!BuildSetting.UseAssetBundle)
        {
            Status = PatchStatusCode.Ok;
            yield break;
        }

        // Dev builds with no configured patch-list URL skip patching, since
        // GetPatchFileDownloadUrl would return that empty value for them.
        if (CommonConst.IsDevApp && string.IsNullOrEmpty(BuildSetting.PatchFileDownloadUrl))
        {
            Status = PatchStatusCode.Ok;
            yield break;
        }

        // Reached after Dispose has nulled the scene object. Status stays Fail and no dialog is
        // shown, because dialogs are awaited through this object.
        if (_sceneObject == null)
        {
            G.Logger.WarnFormat("[PATCH] cannot run patch - scene object is null");
            yield break;
        }

        Reset();
        // Seeded with DataUpdate and empty strings for the check coroutine to overwrite.
        PatchInfo patchInfo = new PatchInfo() { Code = PatchStatusCode.DataUpdate, Message = string.Empty, Url = string.Empty };

        yield return _sceneObject.StartCoroutine(PatchUtility.ProcessCheckPatchInfo(patchInfo));

        // Only when both strings come back null is the check treated as a failed connection.
        if (patchInfo.Message == null && patchInfo.Url == null)
        {
            _patchResultCode = PatchResultCode.NetworkError;
        }

        if (_patchResultCode != PatchResultCode.Ok)
        {
            UiDialogHandle dlg = ShowUpdateFailMessage(_patchResultCode);
            yield return _sceneObject.StartCoroutine(dlg.WaitForHide());
            yield break;
        }

        // May change patchInfo.Code from Ok to DataUpdate when local files fail validation, so the
        // branch below reads the updated code.
        yield return _sceneObject.StartCoroutine(ProcessApplyPatch(patchInfo));

        if (_patchResultCode != PatchResultCode.Ok)
        {
            UiDialogHandle dlg = ShowUpdateFailMessage(_patchResultCode);
            yield return _sceneObject.StartCoroutine(dlg.WaitForHide());
            yield break;
        }

        // DataUpdate here means the update has just completed. Any other code is a server-side
        // state whose message and URL are shown to the user instead.
        if (patchInfo.Code == PatchStatusCode.Ok || patchInfo.Code == PatchStatusCode.DataUpdate)
        {
            if (!Directory.Exists(AssetBundleLoader.DataPath))
            {
                _patchResultCode = PatchResultCode.FileError;
                UiDialogHandle dlg = ShowUpdateFailMessage(_patchResultCode);
                yield return _sceneObject.StartCoroutine(dlg.WaitForHide());
                yield break;
            }
            Status = PatchStatusCode.Ok;
            // Url holds a ';'-separated list: entries are trimmed, and blank or '#'-prefixed ones
            // are dropped, so " a ; #b ;; c" gives [a, c]. ServiceSetting still receives the raw
            // string.
            string[] addrs = patchInfo.Url.Split(';').
                Select(s => s.Trim()).
                Where(s => s.Length > 0 && s[0] != '#').
                ToArray();
            G.ServerEndPoint.CheckAndReplaceGameServiceAddrs(addrs);
            ServiceSetting.Initialize(patchInfo.Url);
            if (ServiceSetting.ActivateLogstashForward)
            {
                UnityLogCenter.InstallLogstashForwarder();
            }
            G.NudgeManager.Active = (ServiceSetting.SuppressNudge == false);
        }
        else
        {
            // The server's code becomes the final Status; once the notice is closed, the URL, if
            // any, is opened outside the app.
            Status = patchInfo.Code;
            UiDialogHandle dlg = UiMessageBox.ShowMessageBox(patchInfo.Message, Nls.Str("알림"));
            yield return _sceneObject.StartCoroutine(dlg.WaitForHide());

            if (!string.IsNullOrEmpty(patchInfo.Url))
            {
                Application.OpenURL(patchInfo.Url);
            }
        }
    }

    /// <summary>
    /// With Code Ok the local install is verified first, and any zip not fully Extracted turns the
    /// run into a recovery DataUpdate that reuses the already validated list. When Code is
    /// DataUpdate from the start, patchFileList stays null and ProcessDownloadAndExtractFiles
    /// fetches and validates the list itself.
    /// </summary>
    IEnumerator ProcessApplyPatch(PatchInfo patchInfo)
    {
        List<PatchFileInfo> patchFileList = null;

        if (patchInfo.Code == PatchStatusCode.Ok)
        {
            LoadingScreenArgument arg = new LoadingScreenArgument() { Type = LoadingScreenType.Patch };
            yield return _sceneObject.StartCoroutine(G.LoadingScreenManager.ProcessShowLoadingScreen(arg));
            yield return _sceneObject.StartCoroutine(G.LoadingScreenManager.ProcessEnableProgressCounter());

            patchFileList = new List<PatchFileInfo>();
            yield return _sceneObject.StartCoroutine(ProcessDownloadFileList(patchFileList));

            yield return _sceneObject.StartCoroutine(ProcessValidateDownloadedFiles(patchFileList));

            // Example: three zips where one bundle of the third is missing give [Extracted,
            // Extracted, NeedToDownload], so only the third is processed again.
            if (!patchFileList.All(x => x.FileStatus == PatchFileStatus.Extracted))
            {
                patchInfo.Code = PatchStatusCode.DataUpdate;
            }

            yield return _sceneObject.StartCoroutine(G.LoadingScreenManager.ProcessDisableProgressCounter());
            yield return _sceneObject.StartCoroutine(G.LoadingScreenManager.ProcessHideLoadingScreen());
        }

        switch (patchInfo.Code)
        {
            case PatchStatusCode.Ok:
                break;

            case PatchStatusCode.DataUpdate:
                // Dev apps skip the confirmation. In other builds, choosing Stop records
                // UserCancel, which ProcessPatch shows as the cancel message.
                if (!CommonConst.IsDevApp)
                {
                    UiDialogHandle dlg = UiMessageBox.ShowQuestionBox(
                        Nls.Str("대용량 다운로드가 진행될 예정입니다.") + "\n" +
                        Nls.Str("지금 시작하시겠습니까?") + "\n\n" +
                        Nls.Str("(Wi-Fi 사용을 권장합니다.)"),
                        Nls.Str("경고"),
                        UiMessageBox.QuestionType.ContinueStop);
                    yield return _sceneObject.StartCoroutine(dlg.WaitForHide());
                    if (object.Equals(dlg.ReturnValue, UiMessageBox.QuestionResult.Stop))
                    {
                        _patchResultCode = PatchResultCode.UserCancel;
                        yield break;
                    }
                }
                LoadingScreenArgument arg = new LoadingScreenArgument() { Type = LoadingScreenType.Patch };
                yield return _sceneObject.StartCoroutine(G.LoadingScreenManager.ProcessShowLoadingScreen(arg));

                yield return _sceneObject.StartCoroutine(ProcessDownloadAndExtractFiles(patchFileList));

                // The loading screen is hidden before the result is checked, so it is hidden after
                // a failure as well as a success.
                yield return _sceneObject.StartCoroutine(G.LoadingScreenManager.ProcessHideLoadingScreen());

                if (_patchResultCode != PatchResultCode.Ok)
                {
                    yield break;
                }

                // The stored major version is what ProcessPrepareFileDownload compares against on
                // the next update. It is saved only here, after every zip has been processed.
                if (!string.IsNullOrEmpty(_majorPatchVersion))
                {
                    PlayerPrefs.SetString("MajorPatchVersion", _majorPatchVersion);
                    PlayerPrefs.Save();
                }

                // The file-set number is keyed by the app version string, so each app version
                // keeps its own value; zero is not stored.
                if (_fileSetNo != 0)
                {
                    PlayerPrefs.SetInt("FGID:" + CommonConst.VersionString, _fileSetNo);
                    PlayerPrefs.Save();
                }

                G.AssetBundleLoader.ReloadBundleList();
                break;
        }
    }

    /// <summary>
    /// A non-null list means a recovery update whose list was already downloaded and validated, so
    /// both of those steps are skipped. A null list means a full update that fetches and validates
    /// here.
    /// </summary>
    IEnumerator ProcessDownloadAndExtractFiles(List<PatchFileInfo> fileList)
    {
        bool isRecoveryUpdate = (fileList != null);

        if (!isRecoveryUpdate)
        {
            fileList = new List<PatchFileInfo>();
            yield return _sceneObject.StartCoroutine(ProcessDownloadFileList(fileList));

            if (_patchResultCode != PatchResultCode.Ok)
            {
                yield break;
            }
        }

        // Runs on both paths and may wipe DataPath on a major-version change. Entries left marked
        // Downloaded then fail to open and fall back to a fresh download in
        // ProcessDownloadZipFile.
        yield return _sceneObject.StartCoroutine(ProcessPrepareFileDownload(fileList));

        if (_patchResultCode != PatchResultCode.Ok)
        {
            yield break;
        }

        yield return _sceneObject.StartCoroutine(G.LoadingScreenManager.ProcessEnableProgressCounter());

        if (!isRecoveryUpdate)
        {
            yield return _sceneObject.StartCoroutine(ProcessValidateDownloadedFiles(fileList));

            if (_patchResultCode != PatchResultCode.Ok)
            {
                yield break;
            }
        }

        int fileToPatchCount = fileList.Count;
        // i is 1-based for the "n of count" status. The count includes skipped Extracted entries,
        // so the shown numbers can jump.
        for (int i = 1; i <= fileToPatchCount; i++)
        {
            PatchFileInfo fileInfo = fileList[i - 1];
            if (fileInfo.FileStatus == PatchFileStatus.Extracted)
            {
                continue;
            }

            PatchFile file = new PatchFile()
            {
                Index = i,
                Info = fileInfo,
                Data = null
            };

            yield return _sceneObject.StartCoroutine(ProcessDownloadZipFile(file, fileToPatchCount));

            if (_patchResultCode != PatchResultCode.Ok)
            {
                // ProcessDownloadZipFile can leave an open stream even when it reports
                // ValidationError, so it is disposed before leaving.
                if (file.Data != null)
                {
                    file.Data.Dispose();
                    file.Data = null;
                }

                yield break;
            }

            yield return _sceneObject.StartCoroutine(ProcessDecompressZipStream(file, fileToPatchCount));

            // Disposed before the result check so the zip's file handle is released before any
            // File.Delete below.
            if (file.Data != null)
            {
                file.Data.Dispose();
                file.Data = null;
            }

            if (_patchResultCode != PatchResultCode.Ok)
            {
                G.Logger.Warn("[PATCH] extracting zip file failed");

                // ValidationError means the archive failed its checks. Deleting both the zip and
                // its PlayerPrefs record makes the next run download it again instead of reusing
                // it. Other errors keep the zip.
                if (_patchResultCode == PatchResultCode.ValidationError)
                {
                    try
                    {
                        File.Delete(DownloadPath + fileInfo.FileName);
                    }
                    catch (Exception e)
                    {
                        G.Logger.InfoFormat("[PATCH] cannot delete fileInfo - {0}", e, fileInfo.FileName);
                    }
                    PlayerPrefs.DeleteKey(fileInfo.FileName);
                    PlayerPrefs.Save();
                    G.Logger.WarnFormat("[PATCH] delete saved patch info ({0})", fileInfo.FileName);
                }
                yield break;
            }

            G.Logger.Info("[PATCH] extracting zip file succeeded");

            // After a successful extract the archive is no longer needed; later validation relies
            // on the list file written from it.
            if (File.Exists(DownloadPath + fileInfo.FileName))
            {
                try
                {
                    File.Delete(DownloadPath + fileInfo.FileName);
                    G.Logger.Info("[PATCH] patched zip file deleted");
                }
                catch (Exception e)
                {
                    G.Logger.InfoFormat("[PATCH] cannot delete fileInfo - {0}", e, fileInfo.FileName);
                }
            }
            else
            {
                G.Logger.Info("[PATCH] patched zip file not found");
            }
        }

        yield return _sceneObject.StartCoroutine(G.LoadingScreenManager.ProcessDisableProgressCounter());
    }

    IEnumerator ProcessDownloadFileList(List<PatchFileInfo> patchFileList)
    {
        string url = GetPatchFileDownloadUrl();
        using (WWW patchListData = new WWW(url))
        {
            // Yields while the request runs, passing its progress to the loading screen until it
            // finishes.
            while (!patchListData.isDone)
            {
                yield return _sceneObject.StartCoroutine(G.LoadingScreenManager.ProcessUpdateProgress(patchListData.progress));
            }

            if (patchListData.error != null)
            {
                _patchResultCode = PatchResultCode.NetworkError;
                G.Logger.Warn("[PATCH] cannot download file from " + url);
                yield break;
            }

            G.Logger.InfoFormat("[PATCH] patchListData: {0}", patchListData.text);

            try
            {
                JToken jsonData = JObject.Parse(patchListData.text)["FTT"];
                if (jsonData.Contains("ERRCODE"))
                {
                    _patchResultCode = PatchResultCode.ServerError;
                    G.Logger.Warn("[PATCH] server error from " + url);
                    yield break;
                }

                // int.Parse and uint.Parse throw on malformed or missing values; the catch below
                // turns any such throw into ServerError.
                _fileSetNo = int.Parse(jsonData["@FileSetNo"].ToString());
                patchFileList.AddRange(JArray.Parse(jsonData["Update"].ToString()).Select(token => new PatchFileInfo()
                {
                    FileName = token["@FileName"].ToString(),
                    FileSize = uint.Parse(token["@FileSize"].ToString()),
                    FileUrl = token["@TargetFilePath"].ToString(),
                    FileStatus = PatchFileStatus.Unknown
                }).OrderBy(info => info.FileName).ToList());
            }
            catch (Exception e)
            {
                _patchResultCode = PatchResultCode.ServerError;
                G.Logger.Error("[PATCH] ProcessDownloadFileList got exception.", e);
            }
        }
    }

    /// <summary>
    /// Dev builds use the configured URL as is. Other builds pick one of two fixed hosts by
    /// BuildSetting.IsPublicTarget and add the bundle id, app version and market type cast to a
    /// byte as query values.
    /// </summary>
    private static string GetPatchFileDownloadUrl()
    {
        if (CommonConst.IsDevApp)
        {
            return BuildSetting.PatchFileDownloadUrl;
        }

        string baseUrl = BuildSetting.IsPublicTarget ?
            "http://udw-v2.patch-service.example:10030" :
            "http://ts-udw-v2.patch-service.example:10030";

        return string.Format("{0}/API/GetPatchListToJSON.aspx?bundleid={1}&version={2}&market={3}&type=2&lang=2&zone=1",
            baseUrl, BuildSetting.BundleId, CommonConst.VersionString, (byte)CommonConst.MarketType);
    }

    /// <summary>
    /// Takes the major version from the part of each zip name before the first '-', so "12-003.zip"
    /// gives "12", and requires every entry to agree. If the stored major version differs, every
    /// file under DataPath is removed before the archive folder is created again.
    /// </summary>
    IEnumerator ProcessPrepareFileDownload(List<PatchFileInfo> patchFileList)
    {
        string newMajorVersion = null;
        // An empty list, or names whose prefix is empty, leave newMajorVersion null or empty and
        // are rejected as ServerError below.
        foreach (string majorVersion in patchFileList.Select(info => info.FileName.Split('-')[0]))
        {
            if (newMajorVersion != null && majorVersion != newMajorVersion)
            {
                _patchResultCode = PatchResultCode.ServerError;

                G.Logger.ErrorFormat("[PATCH] major versions not match in patch files ({0},{1})", newMajorVersion, majorVersion);
                yield break;
            }

            newMajorVersion = majorVersion;
        }

        if (string.IsNullOrEmpty(newMajorVersion))
        {
            _patchResultCode = PatchResultCode.ServerError;
            G.Logger.ErrorFormat("[PATCH] major version not exist {0}", patchFileList.Count);
            yield break;
        }

        string curMajorVersion = PlayerPrefs.GetString("MajorPatchVersion", string.Empty);

        // Skipped on a first install, when nothing is stored, and when the versions match.
        // Example: stored "11" and new "12" delete all bundles, list files and archived zips, so
        // the new major version installs from scratch.
        if (!string.IsNullOrEmpty(curMajorVersion) && curMajorVersion != newMajorVersion && Directory.Exists(AssetBundleLoader.DataPath))
        {
            string currentFilePath = string.Empty;
            try
            {
                string[] filePaths = Directory.GetFiles(AssetBundleLoader.DataPath, "*.*", SearchOption.AllDirectories);
                foreach (string filePath in filePaths)
                {
                    currentFilePath = filePath;
                    File.Delete(filePath);
                }
            }
            catch (Exception e)
            {
                _patchResultCode = PatchResultCode.FileError;
                G.Logger.WarnFormat("[PATCH] cannot delete file - {0}", e, currentFilePath);
                yield break;
            }
        }

        // Kept in memory for now; ProcessApplyPatch writes it to PlayerPrefs only after the whole
        // update succeeds.
        _majorPatchVersion = newMajorVersion;

        if (!Directory.Exists(DownloadPath))
        {
            try
            {
                Directory.CreateDirectory(DownloadPath);
            }
            catch (Exception e)
            {
                _patchResultCode = PatchResultCode.FileError;
                G.Logger.WarnFormat("[PATCH] cannot create directory - {0}", e, DownloadPath);
            }
        }
    }

    /// <summary>
    /// Zips are checked in descending name order with one shared set of checked bundle names. A
    /// bundle listed in several zips is therefore judged only against the highest-named zip's list,
    /// and the lower zips skip it. Extraction runs in ascending order, so that highest zip is also
    /// the one written last.
    /// </summary>
    IEnumerator ProcessValidateDownloadedFiles(List<PatchFileInfo> patchFileList)
    {
        int i = 0;
        HashSet<string> checkedFileNames = new HashSet<string>();
        foreach (PatchFileInfo info in patchFileList.OrderByDescending(x => x.FileName))
        {
            ++i;
            yield return _sceneObject.StartCoroutine(G.LoadingScreenManager.ProcessUpdateStatus(i, patchFileList.Count, Nls.Str("파일확인 중")));
            yield return _sceneObject.StartCoroutine(ProcessUpdatePatchFileStatus(info, checkedFileNames));
        }
    }

    /// <summary>
    /// Brackets the check with progress 0 and 1, so the bar is reset for each zip and shows full
    /// when the zip is done.
    /// </summary>
    IEnumerator ProcessUpdatePatchFileStatus(PatchFileInfo info, HashSet<string> checkedFileNames)
    {
        yield return _sceneObject.StartCoroutine(G.LoadingScreenManager.ProcessUpdateProgress(0));

        yield return _sceneObject.StartCoroutine(ProcessUpdatePatchFileStatusInternal(info, checkedFileNames));

        yield return _sceneObject.StartCoroutine(G.LoadingScreenManager.ProcessUpdateProgress(1));
    }

    /// <summary>
    /// An archived zip of exactly the expected size is marked Downloaded and reused without
    /// checking its contents. Otherwise the zip's list file decides, and a missing list file or an
    /// unreadable count line marks the whole zip NeedToDownload.
    /// </summary>
    IEnumerator ProcessUpdatePatchFileStatusInternal(PatchFileInfo info, HashSet<string> checkedFileNames)
    {
        if (GetZipFileSize(DownloadPath + info.FileName) == info.FileSize)
        {
            info.FileStatus = PatchFileStatus.Downloaded;
            yield break;
        }

        string listOutputFullPath = AssetBundleLoader.DataPath + GetListFileName(info);

        if (!File.Exists(listOutputFullPath))
        {
            info.FileStatus = PatchFileStatus.NeedToDownload;
            yield break;
        }

        using (FileStream listFileStream = File.OpenRead(listOutputFullPath))
        using (StreamReader listReader = new StreamReader(listFileStream))
        {
            // The list file's first line is the entry count, followed by one "name<TAB>size" line
            // per bundle.
            string line = listReader.ReadLine();

            int numberOfFiles;
            if (!int.TryParse(line, out numberOfFiles))
            {
                info.FileStatus = PatchFileStatus.NeedToDownload;
                G.Logger.WarnFormat("[PATCH] failed to read number of lines ({0})", listOutputFullPath);
                yield break;
            }

            // Progress is pushed at most every 0.2 seconds and capped at 0.99, so the bar reaches
            // full only when the wrapper reports 1.
            ActiveTimer updateTimer = new ActiveTimer(TimerUpdateType.IndependentUpdate);
            updateTimer.Start(0.2f);
            for (int i = 0; i < numberOfFiles; i++)
            {
                line = listReader.ReadLine();
                // A list shorter than its stated count simply ends the check early.
                if (line == null)
                {
                    break;
                }

                if (!updateTimer.Active)
                {
                    float percent = Math.Min((float)i / numberOfFiles, 0.99f);
                    yield return _sceneObject.StartCoroutine(G.LoadingScreenManager.ProcessUpdateProgress(percent));
                    updateTimer.Start(0.2f);
                }

                string[] data = line.Split('\t');

                // Names without a dot get ".unity3d" added, so "ui_main" becomes
                // "ui_main.unity3d"; names with a dot are used as they are.
                string fileName = (data[0].IndexOf('.') == -1) ? data[0] + ".unity3d" : data[0];

                // Already judged by a higher-named zip, so this zip neither checks nor re-extracts
                // it.
                if (checkedFileNames.Contains(fileName))
                {
                    continue;
                }
                checkedFileNames.Add(fileName);

                string filePath = AssetBundleLoader.DataPath + fileName;

                if (!File.Exists(filePath))
                {
                    info.FileStatus = PatchFileStatus.NeedToDownload;
                    info.AddFilesToExtract(fileName);
                    G.Logger.WarnFormat("[PATCH] missing file in zip ({0})", fileName);
                }

                // A missing size column, a bad number or a missing file makes this throw, and each
                // of these is handled as a bundle to re-extract.
                try
                {
                    long fileSize = long.Parse(data[1]);
                    FileInfo fileInfo = new FileInfo(filePath);
                    if (fileSize != fileInfo.Length)
                    {
                        info.FileStatus = PatchFileStatus.NeedToDownload;
                        info.AddFilesToExtract(fileName);
                        G.Logger.WarnFormat("[PATCH] different file size ({0}) [cur:{1}/org:{2}]", fileName, fileInfo.Length, fileSize);
                    }
                }
                catch (Exception e)
                {
                    info.FileStatus = PatchFileStatus.NeedToDownload;
                    info.AddFilesToExtract(fileName);
                    G.Logger.WarnFormat("[PATCH] failed to check bundle file {0}", e, filePath);
                }
            }
        }

        // A zip still Unknown after the loop had every bundle it checked present at the listed
        // size, or skipped each one as already checked.
        if (info.FileStatus == PatchFileStatus.Unknown)
        {
            info.FileStatus = PatchFileStatus.Extracted;
        }
    }

    /// <summary>
    /// Returns 0 for a missing or unopenable file; the caller compares the result with the expected
    /// zip size.
    /// </summary>
    private static long GetZipFileSize(string filePath)
    {
        if (!File.Exists(filePath))
        {
            return 0;
        }

        try
        {
            using (FileStream file = File.OpenRead(filePath))
            {
                return file.Length;
            }
        }
        catch (Exception e)
        {
            G.Logger.WarnFormat("[PATCH] failed to open downloaded file {0}", e, filePath);
            return 0;
        }
    }

    /// <summary>
    /// Leaves an open stream in file.Data for decompression. A Downloaded zip is reopened from the
    /// archive folder, and if that fails the zip falls through to a fresh download.
    /// </summary>
    IEnumerator ProcessDownloadZipFile(PatchFile file, int fileToPatchCount)
    {
        yield return _sceneObject.StartCoroutine(G.LoadingScreenManager.ProcessUpdateStatus(file.Index, fileToPatchCount, Nls.Str("다운로드 중")));
        yield return _sceneObject.StartCoroutine(G.LoadingScreenManager.ProcessUpdateProgress(0));

        if (file.Info.FileStatus == PatchFileStatus.Downloaded)
        {
            try
            {
                file.Data = File.OpenRead(DownloadPath + file.Info.FileName);
            }
            catch (Exception e)
            {
                file.Info.FileStatus = PatchFileStatus.NeedToDownload;
                file.Data = null;
                G.Logger.WarnFormat("[PATCH] cannot read zipfile - {0}", e, file.Info.FileName);
            }
        }

        // Any status other than Downloaded or NeedToDownload leaves Data null, which decompression
        // reports as ValidationError.
        if (file.Info.FileStatus == PatchFileStatus.NeedToDownload)
        {
            // The saved size record is removed before downloading and written again only after the
            // size check passes, so an interrupted download leaves no record.
            PlayerPrefs.DeleteKey(file.Info.FileName);
            PlayerPrefs.Save();
            G.Logger.Warn("[PATCH] delete saved patch info (" + file.Info.FileName + ")");

            // FileMode.Create truncates any earlier partial file. Each ProcessDownload step is
            // followed by a progress update capped at 0.99, with a 30-second timeout on the
            // transfer.
            using (FileStream output = new FileStream(DownloadPath + file.Info.FileName, FileMode.Create))
            using (WwwAlternative www = new WwwAlternative(file.Info.FileUrl, output))
            {
                www.Timeout = TimeSpan.FromSeconds(30);

                while (!www.IsDone)
                {
                    yield return _sceneObject.StartCoroutine(www.ProcessDownload());
                    G.LoadingScreenManager.UpdateProgress(Math.Min(www.Progress, 0.99f));
                }

                if (!string.IsNullOrEmpty(www.Error))
                {
                    _patchResultCode = PatchResultCode.NetworkError;
                    G.Logger.Warn("[PATCH] cannot download file(" + file.Info.FileUrl + ") " + www.Error);
                    yield break;
                }
            }

            // Reopened only after the writer has been disposed. On a size mismatch the stream
            // stays in file.Data and the caller disposes it.
            file.Data = new FileStream(DownloadPath + file.Info.FileName, FileMode.Open);
            if (file.Data.Length != file.Info.FileSize)
            {
                _patchResultCode = PatchResultCode.ValidationError;
                G.Logger.WarnFormat("[PATCH] wrong file size({0}): {1}", file.Info.FileName, file.Data.Length);
                yield break;
            }
            PlayerPrefs.SetString(file.Info.FileName, file.Info.FileSize.ToInvariantString());
            PlayerPrefs.Save();
            G.Logger.InfoFormat("[PATCH] patch info saved ({0})", file.Info.FileName);
            GC.Collect();
        }

        yield return _sceneObject.StartCoroutine(G.LoadingScreenManager.ProcessUpdateProgress(1));
    }

    /// <summary>
    /// Checks the archive and writes its entries under DataPath. An empty or unopenable stream, a
    /// failed TestArchive or an archive with no entries is a ValidationError, which makes the
    /// caller delete the zip. Failures during extraction are FileError, which keeps it.
    /// </summary>
    IEnumerator ProcessDecompressZipStream(PatchFile file, int fileToPatchCount)
    {
        if (file.Data == null || file.Data.Length == 0)
        {
            _patchResultCode = PatchResultCode.ValidationError;
            G.Logger.Warn("[PATCH] invalid zipfile - " + file.Info.FileName);
            yield break;
        }

        yield return _sceneObject.StartCoroutine(G.LoadingScreenManager.ProcessUpdateStatus(file.Index, fileToPatchCount, Nls.Str("압축해제 중")));

        using (ZipFile zipFile = GetZipFileNoThrow(file.Data))
        {
            if (zipFile == null)
            {
                _patchResultCode = PatchResultCode.ValidationError;
                yield break;
            }

            if (!zipFile.TestArchive(false))
            {
                _patchResultCode = PatchResultCode.ValidationError;
                G.Logger.Error("[PATCH] zipfile crc error - " + file.Info.FileName);
                yield break;
            }

            long fileCount = zipFile.Count;
            if (fileCount == 0)
            {
                _patchResultCode = PatchResultCode.ValidationError;
                G.Logger.Warn("[PATCH] no file to decompress - " + file.Info.FileName);
                yield break;
            }

            int fileNo = 0;
            // The enumerator is driven by hand so MoveNext sits inside the try. The progress yield
            // stays outside, because C# does not allow yield return inside a try block that has a
            // catch.
            IEnumerator iterator = GetZipFileEnumeratorNoThrow(zipFile);
            if (iterator == null)
            {
                _patchResultCode = PatchResultCode.ValidationError;
                yield break;
            }
            byte[] buffer = new byte[4096];
            ActiveTimer updateTimer = new ActiveTimer(TimerUpdateType.IndependentUpdate);
            updateTimer.Start(0.2f);
            while (true)
            {
                if (!updateTimer.Active)
                {
                    // fileCount includes directory entries while fileNo counts only file entries,
                    // so the fraction can stay below 1.
                    yield return _sceneObject.StartCoroutine(G.LoadingScreenManager.ProcessUpdateProgress((float)fileNo / fileCount));
                    updateTimer.Start(0.2f);
                }

                try
                {
                    if (!iterator.MoveNext())
                    {
                        break;
                    }
                    ZipEntry entry = (ZipEntry)iterator.Current;

                    if (entry == null || !entry.IsFile)
                    {
                        continue;
                    }

                    string entryFileName = entry.Name;

                    if (!entry.CanDecompress)
                    {
                        _patchResultCode = PatchResultCode.FileError;
                        G.Logger.Warn("[PATCH] cannot decompress file(" + entryFileName + ") from zip file");
                        yield break;
                    }

                    // Each zip's list.txt is saved as list_<zip name>.txt, so "12-003.zip" gives
                    // "list_12-003.txt", and validation can find the list for each zip. It is
                    // written even when only some bundles are re-extracted.
                    bool isListFile = (entryFileName == "list.txt");
                    if (isListFile)
                    {
                        entryFileName = GetListFileName(file.Info);
                    }

                    if (isListFile || file.Info.ShouldExtract(entryFileName))
                    {
                        string entryFullPathName = Path.Combine(AssetBundleLoader.DataPath, entryFileName);

                        string directoryName = Path.GetDirectoryName(entryFullPathName);

                        // Entry names may include folders, which are created before the file is
                        // written.
                        if (!string.IsNullOrEmpty(directoryName))
                        {
                            Directory.CreateDirectory(directoryName);
                        }

                        Array.Clear(buffer, 0, buffer.Length);
                        // File.Create replaces any existing bundle of the same name.
                        using (FileStream streamWriter = File.Create(entryFullPathName))
                        {
                            StreamUtils.Copy(zipFile.GetInputStream(entry), streamWriter, buffer);
                        }
                    }

                    fileNo++;
                }
                catch (Exception e)
                {
                    _patchResultCode = PatchResultCode.FileError;
                    G.Logger.Error("[PATCH] ProcessDecompressZipStream got exception.", e);
                    yield break;
                }
            }
        }
    }

    /// <summary>
    /// Returns null instead of throwing so the caller can record ValidationError; a using block
    /// accepts a null resource.
    /// </summary>
    private static ZipFile GetZipFileNoThrow(Stream stream)
    {
        try
        {
            return new ZipFile(stream);
        }
        catch (Exception e)
        {
            G.Logger.Error("[PATCH] GetZipFileNoThrow got exception.", e);
        }
        return null;
    }

    private static IEnumerator GetZipFileEnumeratorNoThrow(ZipFile zip)
    {
        try
        {
            return zip.GetEnumerator();
        }
        catch (Exception e)
        {
            G.Logger.Error("[PATCH] GetZipFileEnumeratorNoThrow got exception.", e);
        }
        return null;
    }

    /// <summary>
    /// Every ".zip" in the name is replaced with ".txt" before the "list_" prefix is added.
    /// </summary>
    private static string GetListFileName(PatchFileInfo info)
    {
        return "list_" + info.FileName.Replace(".zip", ".txt");
    }

    #region IDisposable member
    /// <summary>
    /// Only drops the scene reference, so a later ProcessPatch stops at its null check with Status
    /// left at Fail.
    /// </summary>
    public void Dispose()
    {
        G.Logger.Info("[PATCH] PatchManager.Dispose()");
        _sceneObject = null;
        GC.Collect();
    }
    #endregion
}
