using CyleTia;
using UnityEngine;

namespace Start
{
	/// <summary>
	/// The lesson-page guide (Modules/lesson_pages.xml). The program keeps the last guide module of
	/// the project as its guide, and the project lists the lesson guide before the Guide; --lesson-pages
	/// moves it last, so a guide run (the default --run-type) opens it in place of the Guide.
	/// </summary>
	public static class LessonPages
	{
		public const string ModuleName = "LessonPages";

		public static void Use()
		{
			Project project = ProjectController.ResourceProject;
			Module lessons = project.getModuleByName(ModuleName);
			project.Module.Remove(lessons);
			project.Module.Add(lessons);
			// The pages' scripts add their charge to a membrane on each window update, for the
			// channels to read that frame: the membrane works out its charge before the rest.
			EngineHost.ExecutionOrder[typeof(Membrane)] = -1;
		}
	}
}
