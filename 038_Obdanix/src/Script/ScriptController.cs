/*
 * Plugs a script editor page into the host application. It adds a flush button to a shared ribbon
 * tab, shows the page when that button is clicked or when its tab is re-entered, and keeps a view
 * model bound to a "Scripts" folder under the current data directory. SetApplication must run
 * first, because it creates the page and works out the folder path. The view model is created only
 * at ApplicationStarted, and later data-source changes replace it.
 */
using Obdanix.SDK;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls.Ribbon;
using System.Windows.Media.Imaging;
using Obdanix.MetaPiping.Pages;

namespace Obdanix.Script
{
    public class ScriptController : IObdanixPlugin, IObdanixTranslatable, IObdanixRibbonObserver, IObdanixStartApplicationObserver, IObdanixDatasObserver, IObdanixCloseApplicationObserver
	{
		IObdanixApplication application;
		
		ScriptPage mainPage;

		ScriptViewModel viewModel;
		
		string myRibbonTabName;
		string path;
		
		RibbonGroup rGroup;
		RibbonButton flushbutton;

		public string Title { get => "Script"; }

		public string Description { get => "Script Language Editor"; }


		#region IObdanixPlugin members
		public void SetApplication(IObdanixApplication application)
		{
			this.application = application;
			mainPage = new ScriptPage();
			mainPage.SetApplication(this.application);
			// At this point viewModel is still null, so this call only sets the path and creates
			// the folder.
			CurrentDataSourceChanged(this.application.GetDatasDirectory());
		}
		#endregion

		#region IObdanixRibbon members
		public void AddRibbonTabToRibbon(Ribbon aRibbon)
        {
			// The stored name is the translated one, and AddControlsToRibbonTab compares tab names
			// against that translated value.
			myRibbonTabName = application.GetTranslated(RibbonResourceManager.GetString("RS_WorkSpace"));
			(this.application as IObdanixRibbonObservable).GetOrCreateRibbonTab(myRibbonTabName, "");
		}
		public void AddControlsToRibbonTab(RibbonTab aTab, string aRibbonTabName)
		{
			if(aRibbonTabName==myRibbonTabName)
			{
				rGroup = new RibbonGroup { Header = RibbonResourceManager.GetString("RS_ScriptButton") };

				flushbutton = new RibbonButton();
				BitmapImage bi3 = new BitmapImage();
				bi3.BeginInit();
				bi3.UriSource = new Uri(ImageResourceManager.GetString("src01"), UriKind.Relative);
				bi3.EndInit();
				flushbutton.Label = RibbonResourceManager.GetString("RS_ScriptFlush");
				flushbutton.LargeImageSource = bi3;
				flushbutton.Click += FlushEvent;

				rGroup.Items.Add(flushbutton);
				
				aTab.Items.Add(rGroup);
			}
		}

		public void PreviewRibbonTabChange(string aRibbonTabName)
		{

		}

		public void RibbonTabChange(string aRibbonTabName)
		{
			string lastPageName = (this.application as IObdanixPageObservable).GetLasPageNameByTabName(aRibbonTabName);
			
			// The script page is restored only when it was the last page shown in this tab; the
			// ribbon tabs after this one are then hidden.
			if( lastPageName == RibbonResourceManager.GetString("RS_ScriptPage"))
			{

				(this.application as IObdanixPageObservable).ShowPage(mainPage, RibbonResourceManager.GetString("RS_ScriptPage"));
				(this.application as IObdanixRibbonObservable).ChangeVisibilityOfAllRibbonAfterName(aRibbonTabName, Visibility.Hidden);
			
			}
		}
		
		public void HidingPage(string aPagename)
		{
			// this event is used to save evertime the user change tab
			if(aPagename == RibbonResourceManager.GetString("RS_ScriptPage"))
			{
				mainPage.CheckChanges();
			}
		}
		#endregion

		void FlushEvent(object sender, RoutedEventArgs e)
		{
			// The help topic is switched before the page is shown, and the list is refreshed after
			// it.
			this.application.SetHelpTopic(HelpTopic.ScriptHelp);
			(this.application as IObdanixPageObservable).ShowPage(mainPage, RibbonResourceManager.GetString("RS_ScriptPage"));
			mainPage.RefreshListView();
		}

		/// <summary>
		/// This relies on AddControlsToRibbonTab having already created rGroup and flushbutton.
		/// </summary>
		public void TranslateAll()
		{
			//Ribbon
			rGroup.Header = this.application.GetTranslated("Scripts");
			flushbutton.Label = this.application.GetTranslated(RibbonResourceManager.GetString("RS_ScriptFlush"));
			
			mainPage.TranslateAll();
		}

		public void ApplicationStarted()
		{
			mainPage.ApplicationStarted();
			viewModel = new ScriptViewModel(this.application, path);
			mainPage.SetViewModel(viewModel);
		}
		public void CurrentDataSourceChanged(string NewDataSourceDirectory)
		{
			// For example, a data directory named Data gives Data\Scripts.
			this.path = Path.Combine(NewDataSourceDirectory,"Scripts");
			if(!Directory.Exists(this.path))
			{
				Directory.CreateDirectory(this.path);
			}
			// Before ApplicationStarted, only the path is stored; after it, a new view model is
			// built on the new folder.
			if(viewModel!=null)
			{
				viewModel  = new ScriptViewModel(this.application, this.path);
				mainPage.SetViewModel(viewModel);
			}
		}

		/// <summary>
		/// This plugin never blocks closing and returns an empty message.
		/// </summary>
		public bool CanCloseApplication(out string aMessage)
		{
			aMessage = "";
			return true;
		}

		public void ApplicationClosed()
		{
			// Closing runs the same change check as hiding the page.
			mainPage.CheckChanges();
		}
    }
}
