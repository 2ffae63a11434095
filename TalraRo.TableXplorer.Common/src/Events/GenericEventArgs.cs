using System;

namespace TalraRo.TableXplorer.Common.Events
{
    public class GenericEventArgs<T> : EventArgs
    {
        public GenericEventArgs(T argument)
        {
            Argument = argument;
        }

        public T Argument { get; private set; }
    }
}
