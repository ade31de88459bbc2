/*
 * Loads an assembly from a file path through reflection and flattens its public types into one
 * sorted list of entries, which callers then read back by index. InterrogateAssembly must be
 * called first: it resets the shared static lists, loads the file, then walks every type from
 * GetTypes, adding namespace entries alongside the type entries, each with a numeric kind code.
 * Member lists hold strings of the form "Name|kind", gathered across the base-type chain. The
 * lists are static, so all instances see the results of the most recent call.
 */
using System;
using System.Reflection;
using System.Collections;
using System.Runtime.InteropServices;

namespace Quabeto.Fortran.VSHelper
{
	/// <summary>
	/// Callers pass indices from 0 to GetCount() - 1, valid only after InterrogateAssembly has
	/// returned true.
	/// </summary>
	[Guid("0004BD16-0000-0000-0087-ACC295524204")]
	public interface INamespaceInfo
	{
		bool InterrogateAssembly(string strFileName);
		int GetCount();
		int GetMethodCount(int count);
		string GetClassNameInfo(int count);
		string GetMethodInfo(int classCount, int methodCount);
		string GetNamespace(int count);
		int GetType(int count);
	}

	[Guid("0004BD17-0000-0000-0087-ACC295524204")]
	public class NamespaceInfo : INamespaceInfo
	{
		/// <summary>
		/// Each entry stands for either a namespace segment or a public type; namespace entries
		/// keep listMethods null.
		/// </summary>
		public struct ClassMethodInfo : IComparable
		{
			public String strClassName;
			public String strNamespace;
			public int nType;
			public ArrayList listMethods;

			/// <summary>
			/// Entries sort by namespace, then by name.
			/// </summary>
			public int CompareTo(object obj)
			{
				// Ordinal comparison puts namespace "A" before "A.B", and orders entries within
				// one namespace by name.
				ClassMethodInfo other = (ClassMethodInfo)obj;
				int result = String.CompareOrdinal(strNamespace, other.strNamespace);
				if ( result == 0 )
					result = String.CompareOrdinal(strClassName, other.strClassName);
				return result;
			}
		};
		/// <summary>
		/// DeclaredOnly limits each reflection call to members declared on that exact type, which
		/// is why GetImplementations climbs BaseType itself to reach inherited members.
		/// </summary>
		private static BindingFlags binding = BindingFlags.Public |
											  BindingFlags.DeclaredOnly | 
											  BindingFlags.Instance | 
											  BindingFlags.Static;
		/// <summary>
		/// These codes are what GetType returns and what follows the "|" in member strings.
		/// </summary>
		static int ENTITYTYPE_METHOD = 0;
		static int ENTITYTYPE_CLASS = 1;
		static int ENTITYTYPE_ENUM = 5;
		static int ENTITYTYPE_VALUETYPE = 6;
		static int ENTITYTYPE_NAMESPACE = 7;
		static int ENTITYTYPE_DELEGATE = 8;
		static int ENTITYTYPE_INTERFACE = 9;
		static int ENTITYTYPE_EVENT = 10;
		static int ENTITYTYPE_PROPERTY = 11;
		static int ENTITYTYPE_FIELD = 12;
		static int ENTITYTYPE_MEMBER = 13;
		/// <summary>
		/// Used as the namespace of single-segment namespace entries, while STR_UNKNOWN marks types
		/// that have no namespace.
		/// </summary>
		static string STR_BASETYPE = "!!BASE!!";
		static string STR_UNKNOWN = "!!UNKNOWN!!";
		static string STR_DELEGATE = "System.Delegate";
		static string STR_MULTICASTDELEGATE = "System.MulticastDelegate";
		private static Assembly ass;
		/// <summary>
		/// wholeArrayList holds the entries the getters read, and namespaceArrayList holds full
		/// namespace names already emitted so none is added twice.
		/// </summary>
		private static ArrayList wholeArrayList;
		private static ArrayList namespaceArrayList;

		public int GetMethodCount(int count)
		{
			// Namespace entries and the catch-all type branch have no list, so a count of 0 is
			// reported for them.
			if ( ((ClassMethodInfo)wholeArrayList[count]).listMethods == null )
			{
				return 0;
			}
			return ((ClassMethodInfo)wholeArrayList[count]).listMethods.Count;
		}

		public string GetClassNameInfo(int count)
		{
			return ((ClassMethodInfo)wholeArrayList[count]).strClassName;
		}

		public int GetType(int count)
		{
			return ((ClassMethodInfo)wholeArrayList[count]).nType;
		}
		
		public string GetNamespace(int count)
		{
			return ((ClassMethodInfo)wholeArrayList[count]).strNamespace;
		}

		public string GetMethodInfo(int classCount, int methodCount)
		{
			// Returns the stored "Name|kind" string, for example "ToString|0" for a method.
			return ((ClassMethodInfo)wholeArrayList[classCount]).listMethods[methodCount].ToString();
		}

		public int GetCount()
		{
			return wholeArrayList.Count;
		}

		public bool InterrogateAssembly(string strFileName)
		{
			// The lists are replaced before loading, so a failed load leaves GetCount at 0 rather
			// than showing stale results.
			wholeArrayList = new ArrayList();
			namespaceArrayList = new ArrayList();
			bool success = true;

			// ProcessAssembly runs only after a successful load.
			success = LoadAssembly(strFileName);
			if ( !success )
				return success;
			success = ProcessAssembly();
			return success;
		}

		private bool InNamespaceList(string name)
		{
			if ( namespaceArrayList.Contains(name) )
				return true;
			return false;
		}
		private bool InMethodList(ArrayList list, string name)
		{
			if ( list.Contains(name) )
				return true;
			return false;
		}
		private void AddToNamespaceList(string name)
		{
			namespaceArrayList.Add(name);
		}
		private void ParseNamespace(string name)
		{
			string strLast;
			string strFirst;
			// For "A.B.C" the last dot is at 3, giving namespace "A.B" and name "C"; the recursion
			// then yields "A" and "B", and stops at "A" because it has no dot.
			int nLastIndexOf = name.LastIndexOf(".");
			if ( nLastIndexOf < 1 )
			{
				return;
			}
			strLast = name.Substring(nLastIndexOf + 1);
			strFirst = name.Substring(0, nLastIndexOf);

			// A recorded name stops the recursion, since its ancestors were processed when it was
			// first recorded.
			if ( InNamespaceList(name) )
			{
				return;
			}
			ClassMethodInfo ns = new ClassMethodInfo();
			ns.strNamespace = strFirst;
			ns.strClassName = strLast;
			ns.listMethods = null;
			ns.nType = ENTITYTYPE_NAMESPACE;
			AddToNamespaceList(name);
			wholeArrayList.Add(ns);
			ParseNamespace(strFirst);
		}
		private bool ProcessAssembly()
		{
			Type[] types = ass.GetTypes();
			foreach( Type type in types ) //processes all types in assembly loaded
			{
				ClassMethodInfo cmi = new ClassMethodInfo();

				if ( type.Namespace != null )
				{
					string strNamespace = type.Namespace;
					if ( !InNamespaceList(strNamespace) )
					{
						// A namespace with no dot (or only a leading one) becomes a single entry
						// under STR_BASETYPE.
						if ( strNamespace.IndexOf(".") < 1 )
						{
							cmi.strClassName = strNamespace;
							cmi.strNamespace = STR_BASETYPE;
							cmi.nType = ENTITYTYPE_NAMESPACE;
							cmi.listMethods = null;
							AddToNamespaceList(strNamespace);
							wholeArrayList.Add(cmi);
							// A fresh struct ensures the type's entry below does not inherit nType
							// or listMethods from the namespace entry.
							cmi = new ClassMethodInfo();
						}
						else
						{
							ParseNamespace(strNamespace);
						}
					}
				}
				cmi.strClassName = type.Name;
				if ( type.Namespace != null )
				{
					cmi.strNamespace = type.Namespace;
				}
				else
				{
					cmi.strNamespace = STR_UNKNOWN;
				}

				// Non-public types still produce namespace entries above, but only public types
				// not named ThisAssembly or AssemblyRef are listed.
				if ( (cmi.strClassName != "ThisAssembly") &&
					(cmi.strClassName != "AssemblyRef") &&
					(type.IsPublic) )
				{
					if ( (type.IsClass) )
					{
						cmi.listMethods = GetImplementations(type);

						if ( (type.BaseType) != null )
						{
							// A class is a delegate when its base type's full name is
							// System.Delegate or System.MulticastDelegate; it still gets its
							// member list.
							if (	(type.BaseType.ToString() == STR_DELEGATE) 
								 || (type.BaseType.ToString() == STR_MULTICASTDELEGATE) 
								)
							{
								cmi.nType = ENTITYTYPE_DELEGATE;
							}
							else
							{
								cmi.nType = ENTITYTYPE_CLASS;
							}
						}
						else
						{
							cmi.nType = ENTITYTYPE_CLASS;
						}
					}
					else if ( type.IsEnum )
					{
						cmi.nType = ENTITYTYPE_ENUM;
						FieldInfo[] fieldInfos = type.GetFields(binding);
						ArrayList listEnumMembers = new ArrayList();
						string strName = null;
						foreach( FieldInfo fieldInfo in fieldInfos )
						{
							// Enum values are read as fields; any field flagged as a special name
							// is dropped.
							if ( !fieldInfo.IsSpecialName )
							{
								strName = fieldInfo.Name;
								strName += "|" + ENTITYTYPE_MEMBER.ToString();
								if ( !InMethodList(listEnumMembers, strName) )
								{
									listEnumMembers.Add(strName);
								}
							}
						}
						listEnumMembers.Sort();
						cmi.listMethods = listEnumMembers;
					}
					else if ( type.IsInterface )
					{
						cmi.nType = ENTITYTYPE_INTERFACE;
						cmi.listMethods = GetImplementations(type);
					}
					else if ( type.IsValueType )
					{
						cmi.nType = ENTITYTYPE_VALUETYPE;
						cmi.listMethods = GetImplementations(type);
					}
					else
					{
						// Public types matching none of the branches above still get the
						// value-type code, with no members.
						cmi.nType = ENTITYTYPE_VALUETYPE;
						cmi.listMethods = null;
					}
					wholeArrayList.Add(cmi);
				}
			}
			// Sorting happens once, after all adds, so namespace and type entries interleave by
			// namespace, then name.
			wholeArrayList.Sort();
			return true;
		}

		private ArrayList GetImplementations(Type tStore)
		{
			MethodInfo[] methodInfos;
			PropertyInfo[] propertyInfos;
			EventInfo[] eventInfos;
			FieldInfo[] fieldInfos;

			String strName;
			ArrayList listMethodImpl = new ArrayList();

			// Walks from the type up to its root base, collecting each level's declared members; a
			// name and kind already seen is skipped, so ToString declared on both the type and
			// System.Object yields one "ToString|0".
			while ( tStore != null )
			{
				methodInfos = tStore.GetMethods(binding);
				foreach( MethodInfo methodInfo in methodInfos )
				{
					// Excluding special names drops property accessors and event add and remove
					// methods, which are listed as properties and events instead.
					if ( (methodInfo.IsPublic) && (!methodInfo.IsSpecialName) ) 
					//only interested in public, and not special case methods
					{
						strName = methodInfo.Name;
						strName += "|" + ENTITYTYPE_METHOD.ToString();

						if ( !InMethodList(listMethodImpl, strName) )
						{
							listMethodImpl.Add(strName);
						}
					}
				}

				propertyInfos = tStore.GetProperties(binding);
				foreach( PropertyInfo propertyInfo in propertyInfos )
				{
					if ( !propertyInfo.IsSpecialName ) 
					//only interested in public, and not special case methods
					{
						strName = propertyInfo.Name;
						strName += "|" + ENTITYTYPE_PROPERTY.ToString();
						if ( !InMethodList(listMethodImpl, strName) )
						{
							listMethodImpl.Add(strName);
						}
					}
				}

				eventInfos = tStore.GetEvents(binding);
				foreach( EventInfo eventInfo in eventInfos )
				{
					if ( !eventInfo.IsSpecialName ) 
					//only interested in public, and not special case methods
					{
						strName = eventInfo.Name;
						strName += "|" + ENTITYTYPE_EVENT.ToString();
						if ( !InMethodList(listMethodImpl, strName) )
						{
							listMethodImpl.Add(strName);
						}
					}
				}

				fieldInfos = tStore.GetFields(binding);
				foreach( FieldInfo fieldInfo in fieldInfos )
				{
					if ( !fieldInfo.IsSpecialName ) 
					//only interested in public, and not special case methods
					{
						strName = fieldInfo.Name;
						strName += "|" + ENTITYTYPE_FIELD.ToString();
						if ( !InMethodList(listMethodImpl, strName) )
						{
							listMethodImpl.Add(strName);
						}
					}
				}

				if ( tStore.BaseType != null )
				{
					// An interface's BaseType is null, so only its own declared members are
					// collected.
					tStore = tStore.BaseType;
				}
				else
				{
					tStore = null; // bump out of the loop
				}
			}

			// This uses the default string comparer, unlike the ordinal comparison used for
			// entries.
			listMethodImpl.Sort();
			return listMethodImpl;
		}

		private bool LoadAssembly(string strFileName)
		{
			try
			{
				// Load failures such as a missing file or a bad image are caught and reported as
				// false.
				ass = Assembly.LoadFrom(strFileName);
				if ( ass != null )
					return true;
				else
					return false;
			}
			catch ( Exception )
			{
				return false;
			}
		}


	}
}
