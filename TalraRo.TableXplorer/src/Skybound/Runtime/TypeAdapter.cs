using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.Remoting;
using System.Text;

namespace Skybound.Runtime
{
	/// <summary>
	/// Provides methods to perform dynamic type creation and adaptation.
	/// </summary>
	/// <remarks>
	/// Creates dynamic types that implement a given interface.  Any virtual calls to members
	/// of that interface are then propagated to a concrete type that can be arbitrarily
	/// retrieved and manipulated.  This allows classes in a dependent assembly to access
	/// unknown classes in independent assemblies without having direct access to the
	/// implementing type.
	/// </remarks>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class TypeAdapter
	{
		/// <summary>
		/// Creates an instance of an external type via dynamic type adaptation.
		/// </summary>
		/// <param name="interfaceType">An interface that is implemented by the desired imported type.</param>
		/// <param name="args">Any arguments to pass to the constructor of the imported type.</param>
		/// <returns>An object that implements the given interface.</returns>
		public static object CreateInstance(Type interfaceType, params object[] args)
		{
			// Returns null when the import attribute names a type that Type.GetType cannot load.
			Type adapteeType = GetAdapteeType(interfaceType);
			if (adapteeType == null)
				return null;

			object target = Activator.CreateInstance(adapteeType, args);
			return TypeAdapter.CreateAdapter(target, interfaceType);
		}

		/// <summary>
		/// Creates an instance that implements the specified interface and adapts the given instance.
		/// </summary>
		/// <param name="imported">The instance to adapt.</param>
		/// <param name="interfaceType">The interface the adapter implements.</param>
		/// <returns>An object that implements the given interface.</returns>
		public static object CreateAdapter(object imported, Type interfaceType)
		{
			if (imported == null)
				return null;

			Type adapteeType = GetAdapteeType(interfaceType);
			if (adapteeType == null)
				return null;

			// Instance adapters are keyed with singleton set to true, the same as in
			// GetStaticAdapter, so the two paths share key values but are kept apart by using
			// separate caches.
			AdapterCacheKey key = new AdapterCacheKey(adapteeType, interfaceType, true);
			if (adapterCache.Contains(key) == false)
				adapterCache[key] = CreateAdapter(imported, adapteeType, interfaceType);

			Type adapter = (adapterCache[key] as Type);
			// The generated constructor takes the adaptee as its single parameter.
			return Activator.CreateInstance(adapter, new object[] {imported});
		}

		/// <summary>
		/// Retrieves the static, read-only instance of the specified static interface type.
		/// </summary>
		/// <param name="interfaceType">The interface to retrieve a static instance of.</param>
		/// <returns>An interface instance.</returns>
		public static object GetStaticAdapter(Type interfaceType)
		{
			Type adapteeType = GetAdapteeType(interfaceType);
			if (adapteeType == null)
				return null;

			AdapterCacheKey key = new AdapterCacheKey(adapteeType, interfaceType, true);

			if (staticAdapterCache.Contains(key) == false)
				staticAdapterCache[key] = Activator.CreateInstance(CreateAdapter(null, adapteeType, interfaceType));

			return staticAdapterCache[key];
		}

		private static Type GetAdapteeType(Type interfaceType)
		{
			if (interfaceType == null)
				throw new ArgumentNullException("interfaceType");

			// Hashtable returns null for a missing key, which is also what a failed Type.GetType
			// stores, so an unloadable import is looked up again on each call.
			object	value = adapteeCache[interfaceType];
			if (value == null)
			{
				ImportAttribute	i = (ImportAttribute)Attribute.GetCustomAttribute(interfaceType, typeof(ImportAttribute));
				if (i == null)
					throw new ArgumentOutOfRangeException("interfaceType", interfaceType, SR.GetString("SysExNotAssignedImportAttribute"));
				adapteeCache[interfaceType] = value = Type.GetType(i.ImportType);
			}
			return value as Type;
		}

		private static bool IsImportedType(Type t)
		{
			return t.IsInterface && t.IsDefined(typeof(ImportAttribute), true);
		}

		private static string GetUniqueTypeName(Type adaptee, Type exportType, bool isStatic)
		{
			string value = string.Empty;
			int    n2    = 1;
			// A numeric suffix is appended starting at 2 while the name is taken, e.g.
			// "CustomImports.IFoo_As_Foo", then "...Foo2".
			do
			{
				value = @"CustomImports." + exportType.Name + @"_As_" + adaptee.Name + (isStatic ? @"_Static" : String.Empty);
				if (n2++ > 1)
					value += n2.ToString();
			} while (moduleBuilder.GetType(value) != null);
			return value;
		}

		// creates a new type that forwards calls to the CLR type, handling dynamic type conversion where required
		private static Type CreateAdapter(object imported, Type adaptee, Type exportType)
		{
			Type		objectType = adaptee.IsValueType ? typeof(ValueType) : typeof(Object);
			bool		isStatic = (imported == null);
			TypeBuilder typeBuilder = moduleBuilder.DefineType(GetUniqueTypeName(adaptee, exportType, imported == null), TypeAttributes.Public, objectType);

			// add private member field
			FieldBuilder	adapteeField = typeBuilder.DefineField("adaptee", adaptee, FieldAttributes.Private);

			// write constructor
			ConstructorBuilder		ctor	= typeBuilder.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, ((isStatic) ? Type.EmptyTypes : (new Type[] {adaptee})));
			if (isStatic == false)
				ctor.DefineParameter(1, ParameterAttributes.None, "imported");
			ILGenerator				ixl		= ctor.GetILGenerator();			
			if (isStatic == false)
			{
				// Value-type adaptees skip the base constructor call.
				if (adaptee.IsValueType == false)
				{
					ixl.Emit(OpCodes.Ldarg_0);
					ixl.Emit(OpCodes.Call, objectType.GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public, null, Type.EmptyTypes, null));
				}
				ixl.Emit(OpCodes.Ldarg_0);
				ixl.Emit(OpCodes.Ldarg_1);
				ixl.Emit(OpCodes.Stfld, adapteeField);
			}
			ixl.Emit(OpCodes.Ret);

			// expose the wrapped instance through IObjectHandle
			typeBuilder.AddInterfaceImplementation(typeof(IObjectHandle));

			// write object handle interface implementation
			MethodBuilder	unwrap	= typeBuilder.DefineMethod("Unwrap", MethodAttributes.Family | MethodAttributes.FamANDAssem | MethodAttributes.Virtual | MethodAttributes.HideBySig, typeof(Object), null);
			ixl			= unwrap.GetILGenerator();
			if (isStatic == false)
			{
				ixl.Emit(OpCodes.Ldarg_0);
				ixl.Emit(OpCodes.Ldfld, adapteeField);
				if (adaptee.IsValueType == true)
					ixl.Emit(OpCodes.Box, adaptee);
			}
			else
			{
				ixl.Emit(OpCodes.Ldnull);
			}
			ixl.Emit(OpCodes.Ret);
			typeBuilder.DefineMethodOverride(unwrap, typeof(IObjectHandle).GetMethod("Unwrap"));

			// it must implement the specified interface type for type safety...
			typeBuilder.AddInterfaceImplementation(exportType);
			foreach (MethodInfo m in exportType.GetMethods())
			{
				// get appropriate source CLR type info
				ParameterInfo[]	pre = m.GetParameters();
				Type[]			post= GetParameterTypes(pre);

				// determine whether this method exists in the adaptee type
				MethodInfo		o = adaptee.GetMethod(m.Name, GetAdapterTypes(post), null);
				if (o == null)
					throw new MissingMethodException(adaptee.Name, m.Name);

				// determine the type the return type should be adapted to
				Type			r = IsImportedType(o.ReturnType) ? GetAdapteeType(o.ReturnType) : o.ReturnType;
				// The adaptee must return the concrete type behind an imported return interface;
				// any other mismatch throws.
				if (o == null || o.ReturnType != r)
					throw new MissingMethodException(adaptee.Name, m.Name);

				// define the dynamic shim methods
				MethodAttributes	attributes = MethodAttributes.Public | MethodAttributes.Virtual;
				MethodBuilder		forward	= typeBuilder.DefineMethod(m.Name, attributes, m.ReturnType, post);

				// set parameter names for intellisense pleasure
				for (int j = 1; j <= pre.Length; j++)
					forward.DefineParameter(j, pre[j-1].Attributes, pre[j-1].Name);
				ixl = forward.GetILGenerator();

				// load the adaptee instance for instance calls
				if (isStatic == false)
				{
					ixl.Emit(OpCodes.Ldarg_0);
					// For value types the field's address is loaded so the call runs on the stored
					// value rather than a copy.
					ixl.Emit(adaptee.IsValueType ? OpCodes.Ldflda : OpCodes.Ldfld, adapteeField);
				}

				// push a type converted instance for each parameter
				for (int j = 1; j <= pre.Length; j++)
				{
					ixl.Emit(OpCodes.Ldarg, (short)j);
					// An imported-interface argument must be an adapter produced here; it is
					// unwrapped through IObjectHandle and cast or unboxed to the concrete type.
					if (IsImportedType(pre[j-1].ParameterType))
					{
						Type		native = GetAdapteeType(pre[j-1].ParameterType);

						// cast to the internal type they're using
						ixl.Emit(OpCodes.Castclass, typeof(IObjectHandle));
						ixl.Emit(OpCodes.Callvirt, typeof(IObjectHandle).GetMethod("Unwrap"));
			
						// if they're sending us value types we now have to unbox it
						if (native.IsValueType)
						{
							ixl.Emit(OpCodes.Unbox, native);
							ixl.Emit(OpCodes.Ldobj, native);
						}
						else
						{
							ixl.Emit(OpCodes.Castclass, native);
						}
					}
				}

				// call the adaptee method
				ixl.EmitCall(o.IsVirtual ? OpCodes.Callvirt : OpCodes.Call, o, null);

				// if the return type is imported, wrap the result by calling CreateAdapter
				if (IsImportedType(forward.ReturnType))
				{
					// The raw result is wrapped by calling the public CreateAdapter with the
					// interface type, so callers only see the interface.
					if (o.ReturnType.IsValueType)
						ixl.Emit(OpCodes.Box, o.ReturnType);
					ixl.Emit(OpCodes.Ldtoken, m.ReturnType);
					ixl.Emit(OpCodes.Call, typeof(Type).GetMethod("GetTypeFromHandle"));
					ixl.Emit(OpCodes.Call, typeof(TypeAdapter).GetMethod("CreateAdapter", BindingFlags.Static | BindingFlags.Public));
					ixl.Emit(OpCodes.Castclass, m.ReturnType);
				}

				// complete the shim method
				ixl.Emit(OpCodes.Ret);

				// the newly generated method must override the interface's prototype
				typeBuilder.DefineMethodOverride(forward, m);
			}

			return typeBuilder.CreateType();
		}

		private static Type[] GetParameterTypes(ParameterInfo[] parameters)
		{
			Type[]		ret = new Type[parameters.Length];
			int			i	= 0;
			foreach (ParameterInfo p in parameters)
				ret[i++] = p.ParameterType;
			return ret;
		}
		
		private static Type[] GetAdapterTypes(Type[] types)
		{
			Type[]		ret = new Type[types.Length];
			for (int i = 0; i < types.Length; i++)
				ret[i] = (IsImportedType(types[i]) ? GetAdapteeType(types[i]) : types[i]);
			return ret;
		}

		// caches the mapping of interface types to their backing implementation
		private static Hashtable adapteeCache = new Hashtable();
			
		private static AssemblyBuilder	moduleAssemblyBuilder;
		private static ModuleBuilder	moduleBuilder;

		// maps a concrete type to a dynamic shim that handles marshaling
		private static Hashtable		adapterCache = new Hashtable();

		// maps a static type to a dynamic shim that handles marshaling and static instance tracking
		private static Hashtable		staticAdapterCache = new Hashtable();

		private TypeAdapter()
		{
		}

		static TypeAdapter()
		{
			AssemblyName		asmName		= new AssemblyName();
			asmName.Name			= "ExportControlAdapters";
			// Run-only dynamic assembly; the generated adapter types live for the rest of the
			// process.
			moduleAssemblyBuilder	= AppDomain.CurrentDomain.DefineDynamicAssembly(asmName, AssemblyBuilderAccess.Run);
			moduleBuilder			= moduleAssemblyBuilder.DefineDynamicModule("CustomImports");
		}


		private sealed class AdapterCacheKey
		{
			public	readonly Type
							adapteeType, exportType;
			public	readonly bool
							singleton;
			public AdapterCacheKey(Type concreteType, Type exportType, bool singleton)
			{
				this.adapteeType= concreteType;
				this.exportType	= exportType;
				this.singleton	= singleton;
			}
			public override bool Equals(object obj)
			{
				AdapterCacheKey		key = obj as AdapterCacheKey;
				if (key != null)
					return key.adapteeType == adapteeType && key.exportType == exportType && key.singleton == singleton;
				return base.Equals(obj);
			}
			public override int GetHashCode()
			{
				// Equality and hash use all three fields, so keys with the same types but
				// different singleton values stay distinct.
				return adapteeType.GetHashCode() ^ exportType.GetHashCode() ^ singleton.GetHashCode();
			}
		}
	}
}
