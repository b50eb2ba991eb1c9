// Stand-in for the vendor SDK namespace PowersoftSDK.Macroing, which can't be had: only the members this project calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PowersoftSDK.Audio.Common.Operations;
using PowersoftSDK.Diagnostics.Logging;
using PowersoftSDK.Entities;
using PowersoftSDK.Network;
using PowersoftSDK.Network.EventArguments;

namespace PowersoftSDK.Macroing;

public delegate bool MacroActionIsSupportedByCallback(object target);

public delegate bool MacroActionCanExecuteCallback(MacroActionArgs actionArgs);

public enum MacroState
{
    NotStarted,
    Running,
    Completed,
    Failed,
}

public enum MacroActionState
{
    NotStarted,
    Running,
    Completed,
    Failed,
    Skipped,
}

public class MacroActionArgs
{
    public MacroActionArgs(object target, Macro macro)
    {
        Target = target;
        Macro = macro;
    }

    public object Target { get; }
    public Macro Macro { get; }
}

public abstract class MacroAction
{
    private readonly MacroActionIsSupportedByCallback m_isSupportedBy;
    private readonly MacroActionCanExecuteCallback m_canExecute;
    protected string m_Name;
    protected string m_Description;

    protected MacroAction(MacroActionIsSupportedByCallback isSupportedBy = null, MacroActionCanExecuteCallback canExecute = null)
    {
        m_isSupportedBy = isSupportedBy;
        m_canExecute = canExecute;
    }

    public string Name => m_Name;
    public string Description => m_Description;

    public abstract MacroActionToken CreateToken(Macro macro);

    public bool IsSupportedBy(object target) => m_isSupportedBy == null || m_isSupportedBy(target);

    public bool CanExecute(MacroActionArgs actionArgs, out bool skip) => OnCanExecute(actionArgs, out skip);

    protected virtual bool OnCanExecute(MacroActionArgs actionArgs, out bool skip)
    {
        skip = false;
        return m_canExecute == null || m_canExecute(actionArgs);
    }

    public override string ToString() => m_Name;
}

// One run of an action: OnExecute starts the work, which ends with one SignalSuccess or SignalFailure, from any thread.
public abstract class MacroActionToken
{
    private readonly ManualResetEventSlim m_signalled = new(false);
    private int m_result;

    protected MacroActionToken(MacroAction action, Macro macro)
    {
        Action = action;
        Macro = macro;
    }

    public MacroAction Action { get; }
    public Macro Macro { get; }
    public object Result { get; private set; }

    internal bool Run(MacroActionArgs actionArgs)
    {
        OnExecute(actionArgs);
        m_signalled.Wait();
        return m_result == 1;
    }

    protected abstract void OnExecute(MacroActionArgs actionArgs);
    protected abstract void OnAborted();
    protected abstract void OnPaused();
    protected abstract void OnReset();

    protected virtual void SignalSuccess(object result = null)
    {
        if (Interlocked.CompareExchange(ref m_result, 1, 0) != 0)
            return;
        Result = result;
        m_signalled.Set();
    }

    protected virtual void SignalFailure()
    {
        if (Interlocked.CompareExchange(ref m_result, 2, 0) != 0)
            return;
        m_signalled.Set();
    }
}

// Sends a command to the target and waits for the operation that answers it: accepted is success; refused, or no answer
// within AnswerTimeout, it retries up to MaxRetry.
public abstract class CommandMacroActionToken<T> : MacroActionToken where T : Command
{
    private const int AnswerTimeout = 5000;
    private RemoteEntity m_target;
    private Timer m_timeout;
    private MacroActionArgs m_actionArgs;
    private DateTime m_sentAt;
    private int m_retries;
    protected T m_command;

    protected CommandMacroActionToken(MacroAction action, Macro macro) : base(action, macro)
    {
    }

    public int MaxRetry { get; set; }
    public int MinCompletionInterval { get; set; }

    protected override void OnExecute(MacroActionArgs actionArgs)
    {
        m_actionArgs = actionArgs;
        ExecuteCommand(actionArgs);
    }

    protected virtual void ExecuteCommand(MacroActionArgs actionArgs)
    {
        var target = actionArgs.Target as RemoteEntity;
        if (target != m_target)
        {
            detach();
            m_target = target;
            if (m_target != null)
                m_target.OperationInvoked += onOperationInvoked;
        }
        m_sentAt = DateTime.Now;
        m_timeout?.Dispose();
        Timer timeout = null;
        timeout = new Timer(_ => { if (m_timeout == timeout) OnOperationInvokeFailed(m_actionArgs, null); }, null, AnswerTimeout, Timeout.Infinite);
        m_timeout = timeout;
    }

    protected virtual bool IsValidOperation(Operation operation) => m_command != null && operation.Command == m_command;

    protected virtual bool IsReportAccept(Operation operation) => !(operation is ReportReject);

    protected virtual void OnOperationInvokeFailed(MacroActionArgs actionArgs, Operation operation)
    {
        if (m_retries++ < MaxRetry)
        {
            OnExecute(actionArgs);
            return;
        }
        SignalFailure();
    }

    private void onOperationInvoked(object sender, OperationInvokedEventArgs e)
    {
        if (e.Operation == null || !IsValidOperation(e.Operation))
            return;
        if (!IsReportAccept(e.Operation))
        {
            OnOperationInvokeFailed(m_actionArgs, e.Operation);
            return;
        }
        var wait = MinCompletionInterval - (int)(DateTime.Now - m_sentAt).TotalMilliseconds;
        if (wait > 0)
            Thread.Sleep(wait);
        SignalSuccess(e.Operation);
    }

    protected override void SignalSuccess(object result = null)
    {
        detach();
        base.SignalSuccess(result);
    }

    protected override void SignalFailure()
    {
        detach();
        base.SignalFailure();
    }

    private void detach()
    {
        m_timeout?.Dispose();
        m_timeout = null;
        if (m_target != null)
            m_target.OperationInvoked -= onOperationInvoked;
        m_target = null;
    }

    protected override void OnAborted() => SignalFailure();

    protected override void OnPaused()
    {
    }

    protected override void OnReset()
    {
    }
}

// Runs its actions on the target one after the other on a worker thread and stops at the first failure.
public class Macro : INotifyPropertyChanged
{
    private readonly List<MacroAction> m_actions = new();
    private readonly Dictionary<MacroAction, MacroActionState> m_states = new();
    private MacroState m_overallState;

    public Macro(object target)
    {
        Target = target;
    }

    public object Target { get; }
    public IReadOnlyList<MacroAction> Actions => m_actions;
    public MacroState OverallState => m_overallState;

    public event PropertyChangedEventHandler PropertyChanged;

    public void Import(MacroAction[] actions)
    {
        m_actions.AddRange(actions);
        lock (m_states)
            foreach (var action in actions)
                m_states[action] = MacroActionState.NotStarted;
    }

    public MacroActionState GetActionState(MacroAction action)
    {
        lock (m_states)
            return m_states.TryGetValue(action, out var state) ? state : MacroActionState.NotStarted;
    }

    public void Play()
    {
        if (m_overallState == MacroState.Running)
            return;
        lock (m_states)
            foreach (var action in m_actions)
                m_states[action] = MacroActionState.NotStarted;
        setOverallState(MacroState.Running);
        Task.Factory.StartNew(run, TaskCreationOptions.LongRunning);
    }

    private void run()
    {
        foreach (var action in m_actions.ToList())
        {
            if (!action.IsSupportedBy(Target))
            {
                setActionState(action, MacroActionState.Skipped);
                continue;
            }
            var succeeded = false;
            try
            {
                var args = new MacroActionArgs(Target, this);
                if (!action.CanExecute(args, out var skip))
                {
                    setActionState(action, MacroActionState.Failed);
                    setOverallState(MacroState.Failed);
                    return;
                }
                if (skip)
                {
                    setActionState(action, MacroActionState.Skipped);
                    continue;
                }
                var token = action.CreateToken(this);
                setActionState(action, MacroActionState.Running);
                succeeded = token != null && token.Run(args);
            }
            catch (Exception ex)
            {
                LogManager.WriteError(string.Format("Macro action {0} failed: {1}", action.Name, ex));
            }
            setActionState(action, succeeded ? MacroActionState.Completed : MacroActionState.Failed);
            if (!succeeded)
            {
                setOverallState(MacroState.Failed);
                return;
            }
        }
        setOverallState(MacroState.Completed);
    }

    private void setActionState(MacroAction action, MacroActionState state)
    {
        lock (m_states)
            m_states[action] = state;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ActionStates"));
    }

    private void setOverallState(MacroState state)
    {
        m_overallState = state;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(OverallState)));
    }
}
