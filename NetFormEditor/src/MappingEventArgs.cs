/*
 * Carries one result of ResxControlFactory's mapping: the mapping kind, the entity's type, and the
 * type built, which is null for Unmapped.
 */
using System;

namespace NetFormEditor
{
	public class MappingEventArgs : EventArgs
	{
		public MappingEventArgs(MappingType mappingType, string sourceControlType, string destControlType)
		{
			MappingType = mappingType;
			SourceControlType = sourceControlType;
			DestControlType = destControlType;
		}

		public MappingType MappingType { get; private set; }
		public string SourceControlType { get; private set; }
		public string DestControlType { get; private set; }
	}
}
