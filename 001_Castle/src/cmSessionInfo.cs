/*
 * Holds four session strings as public fields, each starting empty rather than null.
 */
namespace Castle
{
	public class cmSessionInfo
	{
		public string token 				= string.Empty;
		public string assignment_attempt 	= string.Empty;
		public string course_section_id 	= string.Empty;
		public string rubric_version_id 	= string.Empty;

		public cmSessionInfo ()
		{
		}
	}
}
