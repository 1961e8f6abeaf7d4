/*
 * Builds a question page for a speaker, where a toolbar button asks the view model to show
 * results.
 */
using Cytazo.Apps.Helpers;
using Cytazo.Apps.Models;
using Cytazo.Apps.ViewModels;
using Microsoft.AspNet.SignalR.Client;
using System;
using Xamarin.Forms;

namespace Cytazo.Apps.Views
{
    public partial class SpeakerSendQuestionView : ContentPage
    {
        SpeakerSendQuestionViewModel _vm
        {
          get
            {
                return (SpeakerSendQuestionViewModel)BindingContext;
            }
        }

        public SpeakerSendQuestionView(SpeakerQuestion question)
        {
            ToolbarItem toolbarItem = new ToolbarItem
            {
                Text = "."
            };

            toolbarItem.Clicked += res_Clicked;
            ToolbarItems.Add(toolbarItem);
            InitializeComponent();
            
            // This must follow InitializeComponent, because alternativesLayout and resultLayout
            // are created from the XAML and are still null before it runs.
            BindingContext = new SpeakerSendQuestionViewModel(question, alternativesLayout, resultLayout);
        }

        /// <summary>
        /// The toolbar button leads here and hands off to the view model, which was set as
        /// BindingContext in the constructor.
        /// </summary>
        void res_Clicked(object sender, EventArgs e)
        {
            _vm.ShowResult();
        }
    }
}
