/*
 * Exports the marked class to MEF as a Prism IModule; because it is a metadata attribute, its
 * HfModuleName and HfHardwareType values become export metadata, and only one is allowed per
 * class.
 */
using System;
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Modularity;

namespace AlmeTro.Infrastructure.ProjectManagement
{

    //Used to pull meta-data subject to change if needed

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    [MetadataAttribute]
    public class HfModuleNameAttribute : ExportAttribute
    {
        public HfModuleNameAttribute()
            : base(typeof(IModule))
        {
        }

        public string HfModuleName { get; set; }
        public string HfHardwareType { get; set; }
    }
}
