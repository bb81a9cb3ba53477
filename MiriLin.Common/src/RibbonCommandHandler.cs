using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.Windows;
using System;
using System.Windows.Input;

namespace MiriLin.Common
{
    //定义一个命令实现接口，用于在界面中的button绑定命令用的
    public class RibbonCommandHandler : ICommand
    {
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Buttons are never disabled, and CanExecuteChanged is never raised.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }
        /// <summary>
        /// The button's CommandParameter text is queued on the active document's command line with
        /// echo off. It needs a trailing space or newline to run. With no drawing open nothing runs.
        /// </summary>
        public void Execute(object parameter)
        {
            RibbonButton btn = parameter as RibbonButton;
            if (btn != null && btn.CommandParameter != null)
            {
                // 执行按钮对应的命令
                Application.DocumentManager.MdiActiveDocument?.SendStringToExecute
                (btn.CommandParameter.ToString(), true, false, false);
            }
        }

        static System.Timers.Timer aTimer;

        private void OnTimedEvent(object sender, System.Timers.ElapsedEventArgs e)
        {
            Application.DocumentManager.MdiActiveDocument.SendStringToExecute
                         ("runDEMO2 ", true, false, false);

        }

    }
}
