/*
 * Hosts a NeoChildWindow inside a Grid and tears it down when the controller is asynchronously
 * disposed. The constructor stores both references and moves the lifecycle state to Instantiated,
 * and DisposeAsync asks that state whether closing should still happen before detaching the
 * window.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Controls;
using IXVEVO.Honeycomb.Sdk.Win10.Common;

namespace IXVEVO.SecurityDashboard.Host.UI.ChildWindow;

public sealed class BusyWaitController : IAsyncDisposable
{
    private readonly Grid                    _childWindowContainer;
    private readonly NeoChildWindow          _childWindow;
    /// <summary>
    /// Lifecycle tracker; DisposeAsync reads it through BeginDispose and EndDispose to decide
    /// whether teardown runs.
    /// </summary>
    private State _state;

    public BusyWaitController(
        Grid                    childWindowContainer,
        NeoChildWindow          childWindow)
    {
        _childWindowContainer = childWindowContainer;
        _childWindow          = childWindow;

        _state.Transition(State.Value.Instantiated);
    }

    public async ValueTask DisposeAsync()
    {
        // Closing and removal run only when both references are set and BeginDispose returns below
        // Disposing. EndDispose runs in every case.
        if (_state.BeginDispose() < State.Disposing && _childWindow != null && _childWindowContainer != null)
        {
            // The window is closed first and then removed from the container's Children, so the
            // grid no longer holds it.
            _childWindow!.Close();
            _childWindowContainer!.Children.Remove(_childWindow);
        }

        _state.EndDispose();
        // No real asynchronous work happens here, so the returned ValueTask completes
        // synchronously.
        await Task.CompletedTask;
    }
}
