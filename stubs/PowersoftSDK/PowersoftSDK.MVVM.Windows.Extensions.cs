// Stand-in for the vendor SDK namespace PowersoftSDK.MVVM.Windows.Extensions, which can't be had: only the members this project calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;
using Caliburn.Micro;
using PowersoftSDK.Globalization;
using PowersoftSDK.MVVM.SelectPathDialog;
using PowersoftSDK.MVVM.Windows.Interfaces;

namespace PowersoftSDK.MVVM.Windows.Extensions;

public static class LocalizationExtensions
{
    public static void SetLocalized<T>(this T target, Expression<Func<T, string>> property, LocalizationSource source, string key, CultureInfo culture = null, params object[] args)
    {
        var text = LocalizationManager.GetResource<string>(source, key, culture);
        if (args != null && args.Length > 0) text = string.Format(culture ?? CultureInfo.CurrentCulture, text, args);
        ((PropertyInfo)((MemberExpression)property.Body).Member).SetValue(target, text);
    }
}

public static class WindowManagerExExtensions
{
    public static SelectedPathDialogResult ShowSelectPathDialog(this IWindowManagerEx windowManager, object rootViewModel, SelectPathDialogOptions options) =>
        windowManager.ShowSelectPathDialog(rootViewModel, options.Mode, options.Title, options.Filter);
}

public static class ParentExtensions
{
    // The parents of a child up its Parent chain, nearest first, that are of type T.
    public static IEnumerable<T> FindParents<T>(this object child, Func<T, bool> predicate = null)
    {
        for (var parent = (child as IChild)?.Parent; parent != null; parent = (parent as IChild)?.Parent)
            if (parent is T found && (predicate == null || predicate(found)))
                yield return found;
    }
}

public static class TaskFactoryExtensions
{
    // Queues the action on the UI thread after the work queued there before it (where no UI thread runs, it runs at once).
    public static Task StartOnNextUiCycle(this TaskFactory factory, System.Action action)
    {
        var done = new TaskCompletionSource<object>();
        Execute.BeginOnUIThread(() =>
        {
            try
            {
                action();
                done.SetResult(null);
            }
            catch (Exception e)
            {
                done.SetException(e);
            }
        });
        return done.Task;
    }

    public static Task StartOnNextUiCycleRecursive(this TaskFactory factory, System.Action action) => factory.StartOnNextUiCycle(action);
}
