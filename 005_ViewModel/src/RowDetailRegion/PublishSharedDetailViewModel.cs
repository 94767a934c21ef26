/*
 * Fills a shared detail panel for a published notice or document and lets the user download its
 * files. SetFpInfo takes the list item, chooses the record type from PublishType, and loads that
 * record by Id. It then replaces the item's Files map (display name to service path) and its
 * Content text. DownFileCommand looks a chosen name up in that map, fetches the bytes over the WCF
 * client and writes them under the local temporary folder. The MEF part is shared, so the panel
 * shows only the item given by the latest SetFpInfo call.
 */
namespace ViewModel.RowDetailRegion
{
    using Infrastructure;
    using Microsoft.Practices.Prism;
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.Events;
    using Microsoft.Practices.Prism.Regions;
    using Model;
    using Model.DatabaseObjects;
    using Model.FormProcessors;
    using Model.Helpers;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using ViewModel;
    using ViewModel.Handlers;
    using ViewModel.PrintRegion;
    using ViewModel.ReportRegion;
    using WcfClient;

    [Export(typeof(PublishSharedDetailViewModel)), PartCreationPolicy(CreationPolicy.Shared)]
    public class PublishSharedDetailViewModel : CustomViewModelAction
    {
        private PublicDetailViewModel publicDetailViewModel;
        private PublishSharedQingDan qingDan;

        public event EventHandler UpdateViewRequested;

        /// <summary>
        /// The download command is bound here once. It always reads whichever QingDan the latest
        /// SetFpInfo call stored.
        /// </summary>
        [ImportingConstructor]
        public PublishSharedDetailViewModel(PublicDetailViewModel publicDetailViewModel)
        {
            this.UpdateViewRequested = delegate {
                return;
            };
            this.init();
            if (publicDetailViewModel == null)
            {
                throw new ArgumentNullException("publicDetailViewModel");
            }
            this.publicDetailViewModel = publicDetailViewModel;
            this.DownFileCommand = new DelegateCommand<string>(new Action<string>(this.OnDownExecuted));
        }

        /// <summary>
        /// Only "通知" and "文档" load anything. A null or other PublishType, or a failed load, leaves
        /// Files and Content as they came in, and Files is also kept when the record has no
        /// attachments.
        /// </summary>
        public void SetFpInfo(IRegionManager regionManager, IEventAggregator eventAggregator, PublishSharedQingDan qingDan)
        {
            if (regionManager == null)
            {
                throw new ArgumentNullException("regionManager");
            }
            if (eventAggregator == null)
            {
                throw new ArgumentNullException("eventAggregator");
            }
            this._regionManager = regionManager;
            this._eventAggregator = eventAggregator;
            this.QingDan = qingDan;
            string publishType = this.QingDan.PublishType;
            if (publishType != null)
            {
                DatabaseObject_DataWenDang _wendang;
                DatabaseObject_TaskTongZhi tz;
                if ((publishType == "通知"))
                {
                    tz = new DatabaseObject_TaskTongZhi();
                    if (tz.load(this.QingDan.Id, null))
                    {
                        if (tz.Annexs.Count > 0)
                        {
                            // The map is rebuilt for each call, so entries from an earlier item
                            // never mix with this one.
                            Dictionary<string, string> dicFiles = new Dictionary<string, string>();
                            foreach (DatabaseObject_TaskAnnex _annex in tz.Annexs)
                            {
                                // A repeated file name gets the record id before its extension,
                                // so every attachment stays listed and downloads under a usable
                                // name. The value is the service path with the record id
                                // appended, for example a path ending in "annex/" and id 42 give
                                // "annex/42".
                                string annexKey = dicFiles.ContainsKey(_annex.Filename) ? System.IO.Path.GetFileNameWithoutExtension(_annex.Filename) + "(" + _annex.GetId + ")" + System.IO.Path.GetExtension(_annex.Filename) : _annex.Filename;
                                dicFiles[annexKey] = _annex.ServiceAnnexPath + _annex.GetId;
                            }
                            this.QingDan.Files = dicFiles;
                        }
                        // Content is cleared before the concatenation so that a call with the same
                        // item does not repeat the text. Each item that DataFormatHelper returns
                        // adds its Content with no separator.
                        this.QingDan.Content = "";
                        foreach (Model.DataSource.TaskPublicItem item in DataFormatHelper.GetDataTable(" ", tz.Content, false, true, true, true, true, true))
                        {
                            this.QingDan.Content += item.Content;
                        }
                    }
                }
                else if ((publishType == "文档"))
                {
                    _wendang = new DatabaseObject_DataWenDang();
                    if (_wendang.load(this.QingDan.Id, null))
                    {
                        if (_wendang.Files.Count > 0)
                        {
                            Dictionary<string, string> dicFiles = new Dictionary<string, string>();
                            foreach (DatabaseObject_DataWenDangFile _file in _wendang.Files)
                            {
                                // Document files use the class-wide serviceDataPath rather than a
                                // per-file path, with the file id appended.
                                // A repeated file name gets the file id before its extension, as
                                // for notices.
                                string fileKey = dicFiles.ContainsKey(_file.Filename) ? System.IO.Path.GetFileNameWithoutExtension(_file.Filename) + "(" + _file.GetId + ")" + System.IO.Path.GetExtension(_file.Filename) : _file.Filename;
                                dicFiles[fileKey] = DatabaseObject_DataWenDangFile.serviceDataPath + _file.GetId;
                            }
                            this.QingDan.Files = dicFiles;
                        }
                        this.QingDan.Content = "";
                        foreach (Model.DataSource.TaskPublicItem item in DataFormatHelper.GetDataTable(" ", _wendang.Content, false, true, true, true, true, true))
                        {
                            this.QingDan.Content += item.Content;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The key can be a renamed duplicate such as "a(42).txt", and then the saved file takes
        /// that name. An exception from the download ends the command with no message, and when no
        /// bytes arrive no file is written.
        /// </summary>
        private void OnDownExecuted(string fileName)
        {
            // Keys in the map are unique, so this finds at most one entry.
            List<KeyValuePair<string, string>> annexs = qingDan.Files.Where(w => w.Key == fileName).ToList();
            if (annexs.Count > 0)
            {
                string sourceFilePath = annexs.FirstOrDefault().Value;
                string destFilePath = Settings.LOCAL_TMP_PATH + System.IO.Path.GetFileName(fileName);
                byte[] fileBytes = new byte[0];
                try { fileBytes = NetTcpDatabaseObjectsClient.DownloadFile(sourceFilePath); } catch { return; }
                if (fileBytes.Length > 0)
                {
                    FileHeader.SaveDocument(destFilePath, fileBytes, false);
                }
            }
        }

        /// <summary>
        /// Notification fires only when a different object is assigned. Later changes that
        /// SetFpInfo makes to Files and Content on the same object do not raise it here.
        /// </summary>
        public PublishSharedQingDan QingDan
        {
            get
            {
                return this.qingDan;
            }
            set
            {
                if (this.qingDan != value)
                {
                    this.qingDan = value;
                    base.RaisePropertyChanged<PublishSharedQingDan>(() => this.QingDan);
                }
            }
        }

        public string ReportViewName
        {
            get
            {
                return "PublicDetailView";
            }
        }

        public string ReportViewModelName
        {
            get
            {
                return "PublicDetailViewModel";
            }
        }

        public DelegateCommand<string> DownFileCommand { get; private set; }
    }
}
