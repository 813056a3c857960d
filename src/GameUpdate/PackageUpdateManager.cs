/*
 * Decides from a package version config whether to offer a client package update, then routes the
 * user's answer to a download or to completion. ParsePackageUpdate stores the config, updates the
 * download proxy list and, by the update flag, either shows a tips dialog or finishes at once.
 * Confirming starts the PackageDownloader; cancelling or skipping fires OnComplete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using UnityEngine;
using ICSharpCode.SharpZipLib.Zip;
using CalvaLor;

namespace GameUpdate
{
  public class PackageUpdateManager
  {
    protected static PackageUpdateManager _instance;
    public static PackageUpdateManager Instance
    {
      get
      {
        return _instance;
      }
    }

    public System.Action OnSendPackageUpdate { get; set; }
    public System.Action OnComplete { get; set; }
    public System.Action OnStartDownload { get; set; }
    private const string ID_TIPS_DIALOG = "UpdateTipsDialog@PackageUpdateManager";

    public bool WaitForUser
    {
      get
      {
        // True while a pop layout with the dialog ID is open, which keeps ShowUpdateDialog from
        // opening a second one.
        return SystemManager.getInstance().PopManager.FindFirstPopLayoutByID(ID_TIPS_DIALOG) != null;
      }
    }


    private PkgVerConfig _pkgVersionConfig;

    public string NewPackageVersion { get; private set; }
    public PackageDownloader Downloader { get; private set; }

    protected PackageUpdateManager()
    {
      Downloader = new PackageDownloader();
    }

    private void ShowUpdateDialog(bool showCancel = true)
    {
      if(!WaitForUser)
      {
        string title = @"新版本 " + NewPackageVersion;
        string content = _pkgVersionConfig.strPkgUpdateInfo;
        UpdateTipsDialog updateTipsDialog = new UpdateTipsDialog(title, content);
        updateTipsDialog.OnConfirm = StartUpdate;
        updateTipsDialog.OnCancel = SkipUpdate;
        updateTipsDialog.ShowCancel = showCancel;
        updateTipsDialog.show();
        updateTipsDialog.id = ID_TIPS_DIALOG;
      }
    }

    public void RequestPackageUpdate()
    {
      if(OnSendPackageUpdate != null)
      {
        OnSendPackageUpdate();
      }
    }

    public void ParsePackageUpdate(PkgVerConfig pkgVerConfig)
    {
      _pkgVersionConfig = pkgVerConfig;
      NewPackageVersion = _pkgVersionConfig.strGameClientVersion;

      List<string> proxyList = _pkgVersionConfig.sIPList.Split('|').ToList();
      // Walks backwards so RemoveAt does not shift entries not yet checked. Blank entries are
      // dropped, so "a| |b" leaves a and b. If nothing remains, the existing proxy list is kept.
      for(int i = proxyList.Count - 1; i >= 0; i--)
      {
        if(string.IsNullOrEmpty(proxyList[i].Trim()))
        {
          proxyList.RemoveAt(i);
        }
      }
      if(proxyList.Count > 0)
      {
        HttpDownloadService.ProxyList = proxyList;
      }

      // 2 shows the dialog with a cancel button, 1 shows it without one, and 0 clears the
      // downloader and completes. Any other value is logged and also completes.
      switch(_pkgVersionConfig.iUpdateFlag)
      {
        case 2:
          ShowUpdateDialog();
          break;
        case 1:
          ShowUpdateDialog(false);
          break;
        case 0:
          Downloader.Clear();
          SkipUpdate();
          break;
        default:
          Diagnostic.Error("PackageUpdateManager: ParsePackageUpdate error");
          SkipUpdate();
          break;
      }
    }

    private void StartUpdate()
    {
      if(OnStartDownload != null)
      {
        OnStartDownload();
        OnStartDownload = null;
      }
      Downloader.StartDownload(_pkgVersionConfig);

    }

    private void SkipUpdate()
    {

      // As with OnStartDownload, the callback is cleared after it runs, so repeated skips fire it
      // only once per assignment.
      if(OnComplete != null)
      {
        OnComplete();
        OnComplete = null;
      }
    }
  }
}
