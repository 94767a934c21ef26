// Stand-in for Prism 4's Microsoft.Practices.Prism.Commands.CompositeCommand: one command that runs all the commands registered with it.
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace Microsoft.Practices.Prism.Commands
{
    /// <summary>
    /// 组合命令：执行时依次执行全部已注册命令；有已注册命令且全部可执行时才可执行
    /// </summary>
    public class CompositeCommand : ICommand
    {
        private readonly List<ICommand> registeredCommands = new List<ICommand>();

        public event EventHandler CanExecuteChanged;

        public virtual void RegisterCommand(ICommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }
            lock (registeredCommands)
            {
                // A command that is already registered is ignored here, where Prism 4 throws
                // InvalidOperationException; registering the composite inside itself is not
                // refused either, unlike Prism.
                if (registeredCommands.Contains(command))
                {
                    return;
                }
                registeredCommands.Add(command);
            }
            command.CanExecuteChanged += OnRegisteredCommandCanExecuteChanged;
            OnCanExecuteChanged();
        }

        public virtual void UnregisterCommand(ICommand command)
        {
            bool removed;
            lock (registeredCommands)
            {
                removed = registeredCommands.Remove(command);
            }
            if (removed)
            {
                command.CanExecuteChanged -= OnRegisteredCommandCanExecuteChanged;
                OnCanExecuteChanged();
            }
        }

        public virtual bool CanExecute(object parameter)
        {
            List<ICommand> commands;
            lock (registeredCommands)
            {
                commands = new List<ICommand>(registeredCommands);
            }
            if (commands.Count == 0)
            {
                return false;
            }
            foreach (var command in commands)
            {
                if (!command.CanExecute(parameter))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 按注册顺序执行执行开始时已注册的命令（执行中注销的命令仍会执行）
        /// </summary>
        public virtual void Execute(object parameter)
        {
            List<ICommand> commands;
            lock (registeredCommands)
            {
                commands = new List<ICommand>(registeredCommands);
            }
            foreach (var command in commands)
            {
                command.Execute(parameter);
            }
        }

        private void OnRegisteredCommandCanExecuteChanged(object sender, EventArgs e)
        {
            OnCanExecuteChanged();
        }

        protected virtual void OnCanExecuteChanged()
        {
            EventHandler handler = CanExecuteChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
