/*
 * Checks that building the shell with an auto updater puts the download status item into the
 * status bar. The downloader's progress event must set the item's percentage, and completing the
 * item must remove its group from the status bar. The item is registered with IoC first so that
 * the shell can find it.
 */
using System.Linq;
using Armonia.Framework;
using ArmoniaProManager.DataManager;
using ArmoniaProManager.Framework;
using ArmoniaProManager.Model;
using PowersoftSDK.AutoUpdate.Event;
using PowersoftSDK.IO;
using Xunit;

namespace ArmoniaProManager.Tests.Program
{
    public class DownloadStatusTests
    {
        [Fact]
        public void TheDownloadItemShowsTheUpdateProgressInTheStatusBarAndLeavesItWhenDone()
        {
            var item = new Shell.StatusBar.DownloadStatus.ViewModel();
            ProgramSupport.Services(item, CloudDataManager.Istance);
            var statusBar = new Shell.StatusBar.ViewModel();
            var downloads = new ProManUpdateDownloadManger();
            new Shell.ViewModel(new Host(new ProManagerAppInfo(), FileTypeManager.Default), null, statusBar, null, new ProManAutoUpdater(new ProManFeedManager(), downloads));

            Assert.Same(item, statusBar.Groups.Single().Items.Single());
            // Progress 42, raised by reflection on the download manager, must reach the item as
            // DownloadPercentage 42.
            ProgramSupport.Raise(downloads, "DownloadProgress", downloads, new DownloadProgressEventArgs(42));
            Assert.Equal(42, item.DownloadPercentage);
            item.Complete();
            Assert.Empty(statusBar.Groups);
        }
    }
}
