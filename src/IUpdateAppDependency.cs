/*
 * Opens a store at the address passed in as a string.
 */
using System;

namespace meltetix
{
    public interface IUpdateAppDependency
    {
        void OpenStore(String url);
    }
}
