// Stand-in for the board SDK's connection to a touch board, a device that isn't here.
using System;
using System.Windows;

namespace SMARTInkSBSDKConnector
{
    public enum SBSDKWindowContactProperties
    {
        MouseNever
    }

    public class SBSDKConnector
    {
        /// <summary>
        /// No board is attached, so there is nothing to connect the window to.
        /// </summary>
        public void Init(IntPtr windowHandle, bool sendContacts, bool sendMouse)
        {
        }
    }

    public class BoardAwareConsumer
    {
        /// <summary>
        /// With no board, the window's BoardGrids raise their contacts from the window's own
        /// touch input, so there is nothing to route.
        /// </summary>
        public BoardAwareConsumer(Window window, SBSDKConnector connector, SBSDKWindowContactProperties contactProperties)
        {
        }
    }
}
