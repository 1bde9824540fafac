/*
 * Extends the application builder so the GUI registers a window handler service and a message-box
 * based message service as singletons, then returns the same builder so calls can chain.
 */
using DRAVANOR;
using DRAVANOR.GUI;

using DRAVANOR.MobileSens.SerialIf.V1_0_0.LTL;
using Microsoft.Extensions.DependencyInjection;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    public static class ApplicationHelper
    {
        public static IApplicationBuilder ConfigureMobileSensGUI(this IApplicationBuilder builder)
        {
            builder.Services.AddSingleton<WindowHandlerService>();
            builder.Services.AddSingleton<IMessageService, MessageBoxService>();
            
            return builder;
        }
    }
}
