/*
 * Contract for a named, typed input whose text value can be read and set, checked through Verify,
 * and committed through Apply.
 */
using System;

namespace PowerLanguage
{
    public interface InputProxy : IDisposable
    {
        string Name
        {
            get;
        }

        string Value
        {
            get;
            set;
        }

        Type Type
        {
            get;
        }

        void Verify(string val);
        void Apply();

        string[] ValuesList
        {
            get;
        }

    };
}
