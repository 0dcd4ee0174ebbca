/*
 * Runs a chat-completion panel inside the host application's help frame. Agent, the plugin,
 * registers two settings when it is given the application, then builds a ChatGPTController on the
 * help frame and has it translate its labels, so SetApplication must come before SetHelpFrame. The
 * controller's Handle methods respond to submit, stop and clear. A submit sends the typed text as
 * one user message and streams the reply back into the same text box. A shared run flag gates all
 * output, and a request counter lets a newer request silence an older stream.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Obdanix.SDK;
using Obdanix.Script;
using Obdanix.Agent.Mappers;
using Obdanix.Definitions;
using OpenAI_API;
using OpenAI_API.Chat;
using OpenAI_API.Models;
using System.Net.Http;

namespace Obdanix.Agent
{
		public partial class ChatGPTController
		{
		    private IObdanixApplication         _application;
		    private ChatGPTPage                 _page;
		    private OpenAIAPI                   _api;
		    /// <summary>
		    /// Gates AppendOutput: text reaches the page only while this is true.
		    /// </summary>
		    private bool                        _isRunning;
		    private string                      _stoppedText;
		    private string                      _finishedText;
		    private string                      _unavailableText;
		    /// <summary>
		    /// When false, HandleSubmit shows the unavailable text instead of sending anything.
		    /// </summary>
		    private bool                        _isAvailable;
		    /// <summary>
		    /// Counts requests, so the latest request can be told apart from older streams still
		    /// running.
		    /// </summary>
		    private int                         _requestCount;
            
		    /// <summary>
		    /// Sets the button labels and caches the status texts that HandleSubmit, HandleStop and
		    /// SendRequest write later.
		    /// </summary>
		    public void TranslateAll()
		    {
		        _page.SubmitButton.Content        = _application.GetTranslated( SystemSpecificationDef.HiddenString(20) );
		        _unavailableText                  = _application.GetTranslated( SystemSpecificationDef.HiddenString(32) );
                _page.StopButton.Content          = _application.GetTranslated( SystemSpecificationDef.HiddenString(24) );
                _page.ClearButton.Content         = _application.GetTranslated( SystemSpecificationDef.HiddenString(28) );
                _stoppedText                      = _application.GetTranslated( SystemSpecificationDef.HiddenString(12) );
                _finishedText                     = _application.GetTranslated( SystemSpecificationDef.HiddenString(16) );
            }


			[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
			private void HandleSubmit( string input )
			{
				if (!_isAvailable)
				{
                    MessageBox.Show(_unavailableText);
                    
                    return;
				}
                    
                // Stays disabled until stop, clear or a finished stream turns it back on.
                _page.SubmitButton.IsEnabled = false;
                
                SendRequest( input );
            }

            [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
            private void HandleStop()
            {
                // Written before the flag is cleared, because AppendOutput drops text once the
                // flag is false.
                AppendOutput( SystemSpecificationDef.HiddenString(36) + _stoppedText + SystemSpecificationDef.HiddenString(40) );
				
				_isRunning             = false;
                
              _page.SubmitButton.IsEnabled = true;
            
            }
            

            [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
            private void HandleClear()
            {
                // Output is appended to this same box, so clearing it also clears the conversation
                // shown.
                _page.Input.Text    = "";
                
                _isRunning          = false;

                _page.SubmitButton.IsEnabled = true;
            }
            
 
            [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
		    private async void SendRequest(string input)
		    {
                // Default parameter set, used unless the default model matches the string below.
                double temperature      = 0.5;
                int    maxTokens        = 256;
                double topP             = 1.0;
                double presencePenalty  = 0.0;
                double frequencyPenalty = 0.0;

                // On a match, the request becomes deterministic (temperature and topP 0) and may
                // use up to 1024 tokens instead of 256.
                if( _api.Chat.DefaultChatRequestArgs.Model == SystemSpecificationDef.HiddenString(80) )
                {
                    temperature      = 0.0;
                    maxTokens        = 1024;
                    topP             = 0.0;
                    presencePenalty  = 0.1;
                    frequencyPenalty = 0.1;
                }
        
                // The request names Model.ChatGPTTurbo in both cases; the default model only
                // selects the parameters.
                var chatRequest = new ChatRequest()
                {
                    Temperature      = temperature,
                    MaxTokens        = maxTokens,
                    TopP             = topP,
                    PresencePenalty  = presencePenalty,
                    FrequencyPenalty = frequencyPenalty,
                    Model            = Model.ChatGPTTurbo,
                    Messages         = new[] { new ChatMessage(ChatMessageRole.User, input) }
                };
                    
                AppendOutput(SystemSpecificationDef.HiddenString(88));
			    
                _isRunning = true;
                // Pre-increment, so the first request gets 1. If Stop re-enables Submit and a
                // second request starts, it gets 2, and the first stream's chunks fail the 1 == 2
                // check and are dropped.
                int request = ++_requestCount;

				try
				{    
					// Each streamed chunk goes through HandleResult. Once Stop or Clear sets the
					// run flag to false, later chunks are still received but never shown, and
					// once a newer request has started, this one's chunks and end are dropped.
					await _api.Chat.StreamChatAsync(chatRequest, result => { if (request == _requestCount) HandleResult(result); });
					// A newer request now owns the button and the flag, so this one leaves them
					// alone.
					if (request != _requestCount)
					    return;
					
					// Appended while the flag is still true, so the finished marker is written
					// before the flag is cleared below.
					AppendOutput(SystemSpecificationDef.HiddenString(92) + _finishedText + SystemSpecificationDef.HiddenString(96));
					
                    _page.SubmitButton.IsEnabled  = true;
                
                    _isRunning = false;
				}
				catch (HttpRequestException e)
				{
				    // Only HttpRequestException is caught here. The message is appended only if
				    // the run flag is still set and no newer request has started.
				    if (request == _requestCount)
				        AppendOutput(SystemSpecificationDef.HiddenString(92) + e.Message + SystemSpecificationDef.HiddenString(96));
				}
           }
            
			[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
            private void AppendOutput(string response)
            {
				// Text arriving after Stop or Clear, or before a run starts, is discarded.
				if (_isRunning)
			    {
			        _page.Input.AppendText(response);
			        _page.Input.ScrollToEnd();
	            }
            }

		    [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
		    private void HandleResult(ChatResult result)
		    {
				// Each streamed chunk's ToString text is appended as-is, with nothing added
				// between chunks.
				AppendOutput(result.ToString());
            }
        
        }


/// <summary>
/// Agent.
/// </summary>
public class Agent : IObdanixPlugin, IObdanixScriptHelpObserver
{
	/// <summary>
	/// Set by SetApplication and passed on to the controller in SetHelpFrame.
	/// </summary>
	private IObdanixApplication         _application;

	public string Title      
	{
		[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
		get { return SystemSpecificationDef.HiddenString(44); }
    }   
	public string Description
	{
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        get { return SystemSpecificationDef.HiddenString(48); }
	}

    [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
    public Agent()
	{
        // Runs before any member of this class reads HiddenString, including Title and Description.
        SingletonRuleMapper.ManageFactory();
	}

	[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
	public void SetApplication( IObdanixApplication application )
	{
		_application = application;
		IObdanixSettingsController settings = application.GetSettingsController();
		// Both settings go under the same family with an empty default; if there is no settings
		// controller, nothing is registered.
		settings?.AddSettingFilename(ChatGPTController.SettingFamily, ChatGPTController.SettingFamily, ChatGPTController.KeySetting, "");
		settings?.AddSettingFilename(ChatGPTController.SettingFamily, ChatGPTController.SettingFamily, ChatGPTController.EndpointSetting, "");
	}

    [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
    public void SetHelpFrame(Frame aHelpFrame)
	{
		// Each call builds a new controller for the given frame, and TranslateAll fills its labels
		// and status texts before any button is used.
		ChatGPTController controller = new ChatGPTController(_application,aHelpFrame);
        controller.TranslateAll();
    }     
    
    	
} // End class Agent
} // End namespace Obdanix.Agent
