using System;
using System.Xml;
using System.Xml.Serialization;
using Castle;
using Castle.Utilities;
using UnityEngine;

namespace CyleTia
{
	/// <summary>
	/// A module entry of project.xml: where the module's model XML is and which model type it
	/// holds. The model is read by deserializeModel and written by serializeModel.
	/// </summary>
	public class Module
	{
		public enum ModuleType
		{
			CaseModule,
			CaseModule_v2,
			CaseModule_v3,
			GuideModule,
			GuideModule_v2,
			GuideModule_v3,
			GlossaryModule,
			PeriodicTableModule,
			SimModule,
			BookModule
		}

		/// <summary>
		/// What the player runs (CyviNia.RunType).
		/// </summary>
		public enum PlayerType
		{
			GuideModule,
			CaseModule,
			GlossaryModule,
			PeriodicTableModule,
			SimModule
		}

		public Module()
		{
		}

		public string Name = string.Empty;
		public ModuleType Type = ModuleType.CaseModule;
		/// <summary>
		/// The folder of the model XML: a Resources path for the project's own modules, a user
		/// folder for saved ones.
		/// </summary>
		public string DirectoryPath = string.Empty;
		public string PathToModelXML = string.Empty;
		/// <summary>
		/// True for modules whose state is saved with the learner's attempt.
		/// </summary>
		public bool SerializeOnSave = false;

		[XmlIgnore]
		public Project Project;

		/// <summary>
		/// The folder the model was last read from Resources: saving moves DirectoryPath to the user
		/// folder, and a fresh start reads the Resources copy again from here.
		/// </summary>
		private string resourceDirectoryPath = null;

		/// <summary>
		/// The model last read or given to this module.
		/// </summary>
		[XmlIgnore]
		public ModuleModel ModuleModel;

		/// <summary>
		/// The model class each module type is read as.
		/// </summary>
		public static Type ModelType(ModuleType type)
		{
			switch (type)
			{
				case ModuleType.CaseModule: return typeof(CyleTia.Case.Case);
				case ModuleType.CaseModule_v2: return typeof(CyleTia.Case.Case_v2);
				case ModuleType.CaseModule_v3: return typeof(CyleTia.Case.Case_v3);
				case ModuleType.GuideModule: return typeof(CyleTia.Guide.Guide);
				case ModuleType.GuideModule_v2: return typeof(CyleTia.Guide.Guide_v2);
				case ModuleType.GuideModule_v3: return typeof(CyleTia.Guide.Guide_v3);
				case ModuleType.GlossaryModule: return typeof(CyleTia.References.Glossary);
				case ModuleType.PeriodicTableModule: return typeof(CyleTia.References.PeriodicTableModel);
				case ModuleType.SimModule: return typeof(CyleTia.Sim.Sim);
				case ModuleType.BookModule: return typeof(CyleTia.Book.Book);
			}
			return null;
		}

		[XmlIgnore]
		public string PathToModel
		{
			get { return UnityPaths.Join(DirectoryPath, PathToModelXML); }
		}

		/// <summary>
		/// Reads the model from a file (FromFile) or from Resources (FromResources), links it to
		/// the project, initializes it and keeps it in ModuleModel. A module whose Resources copy
		/// is not at DirectoryPath (a saved project points every module at the user folder) is read
		/// from where the Resources project's module of the same name was last read. Null when
		/// nothing could be read.
		/// </summary>
		public ModuleModel deserializeModel(cauSerializer.DeserializeMode mode)
		{
			Type type = ModelType(Type);
			ModuleModel model = null;

			if (mode == cauSerializer.DeserializeMode.FromFile)
			{
				model = readFile(type, PathToModel);
			}
			else if (mode == cauSerializer.DeserializeMode.FromResources)
			{
				model = readResource(type, PathToModel);
				if (model != null)
				{
					resourceDirectoryPath = DirectoryPath;
				}
				else
				{
					Project resourceProject = ProjectController.ResourceProject;
					Module source = resourceProject != null ? resourceProject.getModuleByName(Name) : null;
					if (source != null)
					{
						model = readResource(type, UnityPaths.Join(source.resourceDirectoryPath ?? source.DirectoryPath, source.PathToModelXML));
					}
				}
			}

			if (model == null)
			{
				Debug.LogError("Module " + Name + ": could not read " + Type + " from " + PathToModel + " (" + mode + ")");
				return null;
			}

			model.Project = Project;
			model.PathToModuleResources = DirectoryPath;
			ModuleModel = model;
			model.init();
			return model;
		}

		/// <summary>
		/// Writes the model to DirectoryPath/PathToModelXML, creating the folder, with the time of
		/// this save in LastSerializationDateTime.
		/// </summary>
		public void serializeModel()
		{
			if (ModuleModel == null)
			{
				Debug.LogWarning("Module " + Name + " has no model to save.");
				return;
			}

			ModuleModel.LastSerializationDateTime = DateTime.Now.ToString();
			XmlNode node = cauSerializer.serialize(ModuleModel, ModuleModel.GetType());
			cauSerializer.writeToFile(node, PathToModel, true, false);
		}

		private static ModuleModel readFile(Type type, string path)
		{
			if (!System.IO.File.Exists(path))
			{
				return null;
			}
			XmlDocument doc = new XmlDocument();
			doc.Load(path);
			return cauSerializer.deserialize(type, doc.DocumentElement) as ModuleModel;
		}

		private static ModuleModel readResource(Type type, string path)
		{
			TextAsset asset = caResourcePool.withdraw(path, typeof(TextAsset), false) as TextAsset;
			if (asset == null)
			{
				return null;
			}
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(asset.text);
			caResourcePool.deposit<TextAsset>(ref asset);
			return cauSerializer.deserialize(type, doc.DocumentElement) as ModuleModel;
		}
	}
}
