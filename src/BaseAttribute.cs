/*
 * Base for class attributes that records the runtime type of the concrete attribute, so a subclass
 * such as ConfigAttribute reports its own type.
 */
using System;

namespace ETModel
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class BaseAttribute: Attribute
	{
		public Type AttributeType { get; }

		public BaseAttribute()
		{
			this.AttributeType = this.GetType();
		}
	}
}
