using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using SolleBex.Core;

namespace SolleBex.Ui;

/*
 * The settings window's shared static state, the values a screenshot run starts it with, and what
 * one open window holds while it is up.
 */
public static partial class SettingsWindow
{
    public static List<TvFound>? ShotFound;
    public static bool ShotSearching;
    public static string? ShotHand;
    public static string ShotTab = "a";
    /// <summary>
    /// Counts up with each radio group built, so every group name is new.
    /// </summary>
    static int groups;
    /// <summary>Raised when the interface language has been changed here.</summary>
    public static Action? LangChanged;

    /// <summary>What one open settings window holds while it is up.</summary>
    sealed class State
    {
        public string tab = "";
        public ScrollViewer? scroller;
        public StackPanel rows = null!;
        public Settings c = null!;
        /// <summary>
        /// Makes Show open the window again after a language change.
        /// </summary>
        public bool reopen;
        public Window w = null!;
        public List<TvFound>? found;
        public bool searching;
        public bool failed;
        public string? manNote;
        public string? picked;
        /// <summary>
        /// Set when the window closes; an awaited search checks it before touching this state.
        /// </summary>
        public bool closed;
        public int manYear;
        public string typed = "";
        public string badModel = "";
        public Settings? result;
        public List<RadioButton> tabButtons = null!;
        public Border box = null!;
    }
}
