/*
 * Registers window-level keyboard shortcuts. Every key binding's Command is data-bound by path, so
 * the commands come from whatever the window's bindings resolve against. InitKeyboardShortcuts
 * sends seven keys to one command and tells them apart only by a KeyboardShortcutType parameter.
 */
using CyviNor.Enums;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace UILib.Extensions
{
    internal static class WindowExtension
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AddInputBinding(this Window window, Key key, ModifierKeys modifierKeys,
            string command, object commandParam = null)
        {
            KeyBinding inputBinding = new KeyBinding()
            {
                Key = key,
                Modifiers = modifierKeys,
                CommandParameter = commandParam
            };

            // The command string is a binding path, not a command name. If the path does not
            // resolve, Command stays unset and the key does nothing.
            var binding = new Binding(command);

            BindingOperations.SetBinding(inputBinding, InputBinding.CommandProperty, binding);
            // Bindings are appended, so calling this again for the same key and modifiers adds a
            // duplicate rather than replacing the old one.
            window.InputBindings.Add(inputBinding);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void InitKeyboardShortcuts(this Window window)
        {
            // Each shortcut below uses Alt plus a letter, except F1, which needs no modifier.
            window.AddInputBinding(Key.C, ModifierKeys.Alt, "KeyboardShortcutCommand",
                commandParam: KeyboardShortcutType.Connect);

            window.AddInputBinding(Key.D, ModifierKeys.Alt, "KeyboardShortcutCommand",
                commandParam: KeyboardShortcutType.Disconnect);

            window.AddInputBinding(Key.Q, ModifierKeys.Alt, "KeyboardShortcutCommand",
                commandParam: KeyboardShortcutType.HomeTab);

            window.AddInputBinding(Key.L, ModifierKeys.Alt, "KeyboardShortcutCommand",
                commandParam: KeyboardShortcutType.ServerListTab);

            window.AddInputBinding(Key.A, ModifierKeys.Alt, "KeyboardShortcutCommand",
                commandParam: KeyboardShortcutType.AccountTab);

            window.AddInputBinding(Key.S, ModifierKeys.Alt, "KeyboardShortcutCommand",
                commandParam: KeyboardShortcutType.SettingsTab);

            window.AddInputBinding(Key.F1, ModifierKeys.None, "KeyboardShortcutCommand",
                commandParam: KeyboardShortcutType.InformationTab);
        }
    }
}
