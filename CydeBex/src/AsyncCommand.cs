/*
 * Wraps an async delegate as a command that will not start again until its current task ends. A
 * failed task is logged through EventService instead of being thrown. CanExecuteChanged fires when
 * a run starts and again when it ends, so bound controls turn off and back on.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace CydeBex
{
    /// <summary>
    /// An ICommand that runs a Task; it cannot execute again while that task is still running.
    /// </summary>
    public class AsyncCommand : ICommand
    {
        readonly Func<object, Task> execute;
        bool isExecuting;

        /// <summary>
        /// The parameterless form ignores the command parameter.
        /// </summary>
        public AsyncCommand(Func<Task> execute)
            : this(_ => execute())
        {
        }

        public AsyncCommand(Func<object, Task> execute)
        {
            this.execute = execute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return !isExecuting;
        }

        public async void Execute(object parameter)
        {
            if (isExecuting)
            {
                return;
            }

            isExecuting = true;
            // Raised after the flag is set, so handlers that call CanExecute see false.
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            try
            {
                await execute(parameter);
            }
            catch (Exception ex)
            {
                EventService.LogException(ex);
            }
            finally
            {
                isExecuting = false;
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
