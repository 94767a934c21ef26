/*
 * Provides a main view model with no content of its own: it keeps the region manager and event
 * aggregator and exposes header text and a fixed MainView key. None of its command properties is
 * assigned, so bindings to them see null.
 */
using Infrastructure.Interfaces;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using System;
using System.ComponentModel.Composition;
using System.Windows.Input;

namespace ViewModel.MainRegion
{
    /// <summary>
    /// Shared creation policy means the container hands out one instance.
    /// </summary>
    [Export(typeof(WuXiaoYeViewModel))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class WuXiaoYeViewModel : CustomViewModelAction, IMainsViewModel
    {
        private string headerInfo;
        private string headerInfoNote = "";

        [ImportingConstructor]
        public WuXiaoYeViewModel(IRegionManager regionManager, IEventAggregator eventAggregator)

        {
            // Both services are checked and stored even though nothing else in this class uses
            // them.
            if (regionManager == null)
                throw new ArgumentNullException(nameof(regionManager));
            if (eventAggregator == null)
                throw new ArgumentNullException(nameof(eventAggregator));
            this._regionManager = regionManager;
            this._eventAggregator = eventAggregator;
        }


        /// <summary>
        /// This command and the ones following it have private setters that this class never calls,
        /// so each stays null.
        /// </summary>
        public ICommand MainItemCloseCommand
        {
            get;
            private set;
        }

        public ICommand RefreshCommand
        {
            get;
            private set;
        }

        public ICommand AddCommand
        {
            get;
            private set;
        }

        public ICommand EditCommand
        {
            get;
            private set;
        }

        public ICommand SaveCommand
        {
            get;
            private set;
        }

        public ICommand AnnexCommand
        {
            get;
            private set;
        }

        public ICommand PrintCommand
        {
            get;
            private set;
        }

        public ICommand DeleteCommand
        {
            get;
            private set;
        }

        public ICommand DetailedCommand
        {
            get;
            private set;
        }

        public ICommand SelectItemCommand
        {
            get;
            private set;
        }

        public ICommand SelectAllItemCommand
        {
            get;
            private set;
        }

        public ICommand SelectAllNotItemCommand
        {
            get;
            private set;
        }

        public ICommand NextCommand
        {
            get;
            private set;
        }
        public ICommand LastCommand
        {
            get;
            private set;
        }

        public ICommand FirstCommand
        {
            get;
            private set;
        }
        public ICommand PrevCommand
        {
            get;
            private set;
        }

        public ICommand PageCountCommand
        {
            get;
            private set;
        }

        public ICommand PlusCommand
        {
            get;
            private set;
        }

        public ICommand ReduceCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// HeaderInfo is null and HeaderInfoNote is empty until someone sets them; each setter
        /// notifies only when the value changes.
        /// </summary>
        public string HeaderInfo
        {
            get
            {
                return this.headerInfo;
            }
            set
            {
                if (this.headerInfo != value)
                {
                    this.headerInfo = value;
                    RaisePropertyChanged(() => this.HeaderInfo);
                }
            }
        }

        public string HeaderInfoNote
        {
            get
            {
                return this.headerInfoNote;
            }
            set
            {
                if (this.headerInfoNote != value)
                {
                    this.headerInfoNote = value;
                    RaisePropertyChanged(() => this.HeaderInfoNote);
                }
            }
        }



        /// <summary>
        /// 视图模块名称
        /// </summary>
        public string MainView
        {
            // Fixed key identifying this view module, in the same form as other main view models'
            // MainView values.
            get { return "WuXiaoYeView"; }
        }
    }
}
