// Stand-in for the Blend SDK ActionCommand (Microsoft.Expression.Interactions, not served by any registry): an always executable ICommand.
using System;
using Microsoft.Practices.Prism.Commands;

namespace Microsoft.Expression.Interactivity.Core
{
    public class ActionCommand : DelegateCommand
    {
        public ActionCommand(Action action)
            : base(action)
        {
        }
    }
}
