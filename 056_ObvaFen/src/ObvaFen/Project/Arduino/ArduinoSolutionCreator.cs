/*
 * Prepares an Arduino sketch import before project generation and configures the projects once
 * they exist. The constructor writes template replacements: the target device and the serialized
 * sketch and core asset menus. ProjectFinishedGenerating finds the core project in the solution,
 * runs the core import handler on it and sets a startup project through its handle. It then runs
 * the sketch import handler on the sketch project. The core must come first, because the sketch
 * handler links the library name that the core handler writes into the core's OutputFileName
 * property.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Teltarex.VsIde.Extensions;
using EnvDTE;
using VSLangProj;
using ObvaFen.Services;
using ObvaFen.Project.Arduino.ProjectImport;

using Arduino.BoardDescription;
using Arduino.IDE.BoardDescription.Service;
using Microsoft.CSharp;
using System.CodeDom.Compiler;

namespace ObvaFen.Project.Arduino
{
    class ArduinoSolutionCreator
    {
        private ArduinoWizardContext wizardContext;

        public ArduinoSolutionCreator (ArduinoWizardContext wizardContext, ref Dictionary<string, string> replacementsDictionary)
        {
            this.wizardContext = wizardContext;
            UpdateReplacementsDictionary(wizardContext, ref replacementsDictionary);
        }

        public void ProjectFinishedGenerating()
        {

            // Core is looked up again in the open solution on each access. Null means no project
            // there carries ArduinoProjectType Core, so generation is halted with an exception
            // rather than silently configuring nothing.
            if(ArduinoProjectTypeUtils.Core == null)
            {
                System.Diagnostics.Debugger.Break();
                Exception ex = new InvalidOperationException("Project Import Handler not called before project generation completed; Programming error");
                Logger.Error("code", ex);
                throw ex;
            }

            var arduinoCoreImportHandler = new ArduinoCoreImportHandler(ArduinoProjectTypeUtils.Core, wizardContext, ArduinoProjectFlavour.CreateProjectFlavour(wizardContext));
            arduinoCoreImportHandler.RunTasks();

            ArduinoProjectTypeUtils.Core.First().SetStartupProject();
            
            var importHandler = new ArduinoSketchImportHandler(ArduinoProjectTypeUtils.Sketch, wizardContext, ArduinoProjectFlavour.CreateProjectFlavour(wizardContext));
            importHandler.RunTasks();
        }

        private static void UpdateReplacementsDictionary(ArduinoWizardContext wizardContext, ref Dictionary<string, string> replacementsDictionary)
        {
            CopyMenuItem sketchAssets = null, coreAssets=null;
            // Each asset builds its menu items before its menu item is taken. When several assets
            // share a copy type, the last one wins. A copy type with no asset leaves its variable
            // null, and that null is passed on inside a one-element list.
            foreach(var asset in wizardContext.SelectedBoard.Assets)
            {
                asset.GenerateMenuItems();
                if (asset.copyType == "Sketch")
                    sketchAssets = asset.GetMenuItem();
                else if (asset.copyType == "Core")
                    coreAssets = asset.GetMenuItem();

            }
            // The template placeholder receives the MCU of the selected board variant.
            replacementsDictionary["$selecteddevice$"] = wizardContext.SelectedVariant.Mcu;

            try
            {
                replacementsDictionary[ProjectImportHelper.assets] = ProjectImportHelper.SerializeObject(new List<CopyMenuItem>() { sketchAssets });           
                replacementsDictionary[ProjectImportHelper.coreassets] = ProjectImportHelper.SerializeObject(new List<CopyMenuItem>() { coreAssets });           
            }
            catch
            {
                //Done to prevent failure when second project is not being created from the same template
                replacementsDictionary.Add(ProjectImportHelper.assets, ProjectImportHelper.SerializeObject(new List<CopyMenuItem>() { sketchAssets }));
                replacementsDictionary.Add(ProjectImportHelper.coreassets, ProjectImportHelper.SerializeObject(new List<CopyMenuItem>() { coreAssets }));
            }

        }

    }
}
