/*
 * Stands in for several project, curve, mode and exception-handling services with fixed or minimal
 * behaviour, so they can be supplied for a single Armonia-mode session. Its real state is two
 * curve lists: all custom curves and the current selection, each guarded by a lock on its own
 * collection and exposed through read-only wrappers. Removing a curve first drops it from the
 * selection, then disposes it, then takes it out of the full list. Mode queries report a fixed
 * Armonia system mode and accept any requested mode change without acting on it.
 */
using Caliburn.Micro;
using PowersoftSDK.Audio.Common.Equalizers.Interfaces;
using PowersoftSDK.Audio.Entities.Enums;
using PowersoftSDK.Audio.Entities.Interfaces;
using PowersoftSDK.Collections.ObjectModel;
using PowersoftSDK.Collections.Threading;
using PowersoftSDK.ComponentModel;
using PowersoftSDK.CurvesOperations.Interfaces;
using PowersoftSDK.Diagnostics.Exceptions;
using PowersoftSDK.Events;
using PowersoftSDK.Interfaces;
using PowersoftSDK.MVVM.Windows.Collections;
using PowersoftSDK.WebSDK.OAuth.Responses;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace ArmoniaProManager.Model
{
  internal class ArmoniaWorkaroundImplementations : IProvideProjectInfos, IProvideCustomCurves, INotifyPropertyChanged, IProvideProjectMode, IProvideSystemMode, IExceptionHandler
  {
    public event PropertyChangedEventHandler PropertyChanged;
    public event EventHandler<ValueChangedEventArgs<string>> ProjectNameChanged;
    public event EventHandler<ValueChangedEventArgs<Guid>> ProjectIdChanged;
    public event EventHandler<ValueChangedEventArgs<Guid>> ProjectVersionIdChanged;
    public event EventHandler<ValueChangedEventArgs<bool>> IsCloudProjectChanged;

    /// <summary>
    /// Always the first entry of the selection list, recomputed after every select or deselect; for
    /// example, selecting A then B keeps A, and deselecting A then makes it B.
    /// </summary>
    public ICustomCurve SelectedCustomCurve { get; private set; }

    public ThreadSafeObservableDictionary<string, IBaseCurve> LastEqCurves { get; }

    public string LastSelectedEqId { get; set; }

    public bool IsEqInteractionEnabled { get; set; }

    public string EqInteractionDisabledReason { get; set; }

    readonly BindableCollection<ICustomCurve> m_customCurves;
    readonly BindableCollection<ICustomCurve> m_selectedCustomCurves;
    public IReadOnlyObservableList<ICustomCurve> SelectedCustomCurves { get; }
    public IReadOnlyObservableList<ICustomCurve> CustomCurves { get; }

    public string ProjectLatLon { get; set; }
    public string ProjectType { get; set; }

    /// <summary>
    /// Always the empty Guid, whatever the other project fields hold.
    /// </summary>
    public Guid ProjectId => Guid.Empty;

    public Guid ProjectVersionId
    {
        get => throw new NotImplementedException();
    }

    public Guid ProjectFolderId
    {
        get => throw new NotImplementedException();
        set => throw new NotImplementedException();
    }

    public bool ExcludeLocalHost
    {
        get => throw new NotImplementedException();
        set => throw new NotImplementedException();
    }
    public int ViewsHostsSort
    {
        get => throw new NotImplementedException();
        set => throw new NotImplementedException();
    }
    public bool ViewsHostsIsSortAsc
    {
        get => throw new NotImplementedException();
        set => throw new NotImplementedException();
    }
    public bool IsShownViewsHostTab
    {
        get => throw new NotImplementedException();
        set => throw new NotImplementedException();
    }

    public bool IsCloudProject
    {
        get => throw new NotImplementedException();
        set => throw new NotImplementedException();
    }
    public DateTime LastModifiedDateTime
    {
        get => throw new NotImplementedException();
        set => throw new NotImplementedException();
    }
    /// <summary>
    /// This explicit implementation has its own storage. Code reading ProjectName through
    /// IProvideProjectInfos sees whatever was last set there, which is null at start. Code using
    /// the class directly sees the fixed text of the public property below.
    /// </summary>
    string IProvideProjectInfos.ProjectName { get; set; }
    public string ProjectNotes { get; set; }
    public string ContactName { get; set; }
    public string ContactEmail { get; set; }
    public string ContactPhone { get; set; }
    public string ContactCompany { get; set; }
    public string ProjectCompany { get; set; }
    public string ProjectLocation { get; set; }
    public ProjectMode ProjectMode { get; set; }
    public SystemMode SystemMode => SystemMode.Armonia;
    public bool SyncOnStartup { get; set; }
    public event EventHandler<EventArgsWrapper<ProjectMode>> ProjectModeChanged;
    public event EventHandler<CancellableEventArgsWrapper<ProjectMode>> ProjectModeChanging;
    public string ProjectName { get; } = "ProManager Plus";
    public event EventHandler<EventArgsWrapper<SystemMode>> SystemModeChanged;
    
    public IReadOnlyList<ProjectUserInfo> ProjectUserInfos { get; private set; }

    public ArmoniaWorkaroundImplementations()
    {
      // New instances start in brand mode; ProjectMode is a plain auto-property, so later sets
      // raise neither ProjectModeChanging nor ProjectModeChanged.
      ProjectMode = ProjectMode.BrandMode;

      m_customCurves = new BindableCollection<ICustomCurve>();
      // Consumers bind to these wrappers, while the methods below change the backing lists under
      // their locks.
      CustomCurves = new ReadOnlyCaliburnBindableCollection<ICustomCurve>(m_customCurves);

      m_selectedCustomCurves = new BindableCollection<ICustomCurve>();
      SelectedCustomCurves = new ReadOnlyCaliburnBindableCollection<ICustomCurve>(m_selectedCustomCurves);
      LastEqCurves = new ThreadSafeObservableDictionary<string, IBaseCurve>();
    }

    public void AddProjectUser(ProjectUserInfo user)
    {
      throw new NotImplementedException();
    }

    public void ClearProjectUsers()
    {
      throw new NotImplementedException();
    }

    public void RemoveProjectUser(ProjectUserInfo user)
    {
      throw new NotImplementedException();
    }

    /// <summary>
    /// Exceptions reported here are discarded; nothing is logged or rethrown.
    /// </summary>
    public void SignalHandledException(Exception exception) 
    {
    }
    
    public void AddCustomCurve(ICustomCurve curve)
    {
      lock (m_customCurves)
      {
        m_customCurves.Add(curve);
      }
    }

    public void RemoveCustomCurve(ICustomCurve curve)
    {
      // Deselecting first means the selection and SelectedCustomCurve no longer refer to the curve
      // by the time it is disposed.
      DeselectCustomCurve(curve);
      curve.Dispose();

      lock (m_customCurves)
      {
        m_customCurves.Remove(curve);
      }
    }

    public void RemoveCustomCurve(IEnumerable<ICustomCurve> curves)
    {
      // C# locks are reentrant on the same thread, so the per-curve overload can take this lock
      // again. The selection lock is taken inside it, so any code holding both locks should take
      // them in this order.
      lock (m_customCurves)
      {
        foreach (var curve in curves)
          RemoveCustomCurve(curve);
      }
    }

    public void SelectCustomCurve(ICustomCurve curve)
    {
      SelectCustomCurveRange(new[] { curve });
    }

    public void SelectCustomCurveRange(IEnumerable<ICustomCurve> curves)
    {
      lock (m_selectedCustomCurves)
      {
        // Add does not check for duplicates, so selecting a curve twice lists it twice, and one
        // deselect then removes only a single copy.
        foreach (var curve in curves)
          m_selectedCustomCurves.Add(curve);

        SelectedCustomCurve = m_selectedCustomCurves.FirstOrDefault();
      }
    }

    public void DeselectCustomCurve(ICustomCurve curve)
    {
      DeselectCustomCurveRange(new[] { curve });
    }

    public void DeselectCustomCurveRange(IEnumerable<ICustomCurve> curves)
    {
      lock (m_selectedCustomCurves)
      {
        foreach (var curve in curves)
          m_selectedCustomCurves.Remove(curve);

        SelectedCustomCurve = m_selectedCustomCurves.FirstOrDefault();
      }
    }

    public void DeselectAllCustomCurves()
    {
      lock (m_selectedCustomCurves)
      {
        // SelectedCustomCurve is set to null directly rather than recomputed, since the list is
        // now empty.
        m_selectedCustomCurves.Clear();
        
        SelectedCustomCurve = null;
      }         
    }

    public void ClearInfo()
    {
      throw new NotImplementedException();
    }

    public Task<bool> TrySetSystemMode(SystemMode mode)
    {
      // Reports success without changing SystemMode, which stays Armonia.
      return Task.FromResult(true);
    }

    public SystemMode? WhatIsChangingTo()
    {
      // With no pending change, the current fixed mode is returned as the target.
      return SystemMode;
    }
  }
}
