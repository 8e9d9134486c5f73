/*
 * Initializes AppKit, then passes the application's absolute base directory to a new AppLuncher's
 * LoadApp.
 */
using AppKit;
using System;
using System.IO;
using macOS_AppLuncher;

namespace GarroMex
{
    static class MainClass
    {
        static void Main(string[] args)
        {
            NSApplication.Init();

            AppLuncher app = new AppLuncher();
            // GetFullPath turns the base directory into a normalized absolute path before LoadApp
            // receives it.
            string basePath = Path.GetFullPath(AppContext.BaseDirectory);
            app.LoadApp(basePath);
        }
    }
}
