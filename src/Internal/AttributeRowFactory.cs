/*
 * Builds read-only attribute rows from a name, value, title and comment, and swaps a null value
 * for an empty default that matches the row type. The shorter overload passes null title and
 * comment. Each row keeps what it was given at construction and only exposes it through getters.
 */
using System.Collections.Generic;
using torneTec.FlexRayMM.SLDataGenerator.Interfaces;


namespace torneTec.FlexRayMM.SLDataGenerator.Internal
{
	public class AttributeRowFactory
	{
		public static IAttributeRow CreateAttributeRow(string Name, object Value, RowType type)
		{
			return CreateAttributeRow(Name, Value, type, null, null);
		}
		public static IAttributeRow CreateAttributeRow(string Name, object Value, RowType type, string Title, string Comment)
		{
			// A non-null value is stored as given, even if it does not match the type. A RowType
			// not handled in this switch leaves Value null.
			if (Value == null)
			{
				switch (type)
				{
					case RowType.Array:
						Value = new object[] { };
						break;
					case RowType.Number:
						Value = 0;
						break;
					case RowType.String:
						Value = "";
						break;
					case RowType.Writable:
						// A new list is made on each call, so rows never share one default list.
						Value = new List<IWritable>();
						break;
				}
			}
			return new AttributeRowImpl(Name, Value, Title, Comment);
		}
		private class AttributeRowImpl : IAttributeRow
		{
			private string m_Name;
			private object m_Value;
			private string m_Title;
			private string m_Comment;

			public AttributeRowImpl(string Name, object Value, string Title, string Comment)
			{
				m_Name = Name;
				m_Value = Value;
				m_Title = Title;
				m_Comment = Comment;
			}

			public string Name
			{
				get { return m_Name; }
			}

			public object Value
			{
				get { return m_Value; }
			}

			public string Title
			{
				get { return m_Title; }
			}

			public string Comment
			{
				get { return m_Comment; }
			}
		}

	}
}
