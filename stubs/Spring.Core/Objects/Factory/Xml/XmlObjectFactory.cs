// Stand-in for Spring.Core (Spring.NET), which no registry serves: the container over XML object definitions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using Spring.Core.IO;

namespace Spring.Objects.Factory.Xml
{
    /// <summary>
    /// Creates the objects defined in &lt;objects&gt; documents:
    /// &lt;object id|name type [singleton] [scope]&gt; with &lt;constructor-arg&gt; (by name, index or order) and &lt;property&gt;,
    /// each given by a value or ref attribute or by one &lt;value&gt;, &lt;ref object|local/&gt;, &lt;null/&gt;, &lt;list&gt; or nested &lt;object&gt;.
    /// Objects are created on first request; singletons (the default) are kept.
    /// </summary>
    public class XmlObjectFactory : IObjectFactory
    {
        private readonly Dictionary<string, Definition> definitions = new Dictionary<string, Definition>();
        private readonly HashSet<Definition> inCreation = new HashSet<Definition>();
        private readonly object sync = new object();

        public XmlObjectFactory(IResource resource)
            : this(new[] { resource })
        {
        }

        internal XmlObjectFactory(IEnumerable<IResource> resources)
        {
            foreach (IResource resource in resources)
            {
                XmlDocument document = new XmlDocument();
                try
                {
                    using (Stream stream = resource.InputStream)
                    {
                        document.Load(stream);
                    }
                }
                catch (Exception ex)
                {
                    throw new ObjectsException("Cannot read object definitions from " + resource.Description + ": " + ex.Message, ex);
                }

                foreach (XmlElement element in Children(document.DocumentElement).Where(e => e.LocalName == "object"))
                {
                    Register(element);
                }
            }
        }

        public bool ContainsObject(string name)
        {
            return name != null && definitions.ContainsKey(name);
        }

        public object GetObject(string name)
        {
            Definition definition;
            if (name == null || !definitions.TryGetValue(name, out definition))
            {
                throw new NoSuchObjectDefinitionException(name);
            }

            // A singleton is built here on its first request even when this factory serves the
            // application context, whereas Spring.NET's XmlApplicationContext creates its non-lazy
            // singletons at startup, so a faulty definition only fails once it is asked for.
            lock (sync)
            {
                if (definition.Created)
                {
                    return definition.Instance;
                }

                object instance = Create(definition);
                if (definition.Singleton)
                {
                    definition.Instance = instance;
                    definition.Created = true;
                }

                return instance;
            }
        }

        private void Register(XmlElement element)
        {
            List<string> names = element.GetAttribute("name").Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            if (element.HasAttribute("id"))
            {
                names.Insert(0, element.GetAttribute("id"));
            }

            if (names.Count == 0)
            {
                throw new ObjectsException("An <object> of type '" + element.GetAttribute("type") + "' has neither id nor name.");
            }

            Definition definition = new Definition(names[0], element);
            foreach (string name in names)
            {
                definitions[name] = definition;
            }
        }

        private object Create(Definition definition)
        {
            // Any cycle throws, even between singletons wired through properties, which Spring.NET
            // resolves by handing out the partly built singleton.
            if (!inCreation.Add(definition))
            {
                throw new ObjectCreationException(definition.Name, "circular reference.");
            }

            try
            {
                // Only type, constructor-arg and property are read, so attributes such as
                // init-method, factory-method, parent, abstract and depends-on have no effect
                // here, unlike in Spring.NET, which honours them.
                XmlElement element = definition.Element;
                Type type;
                try
                {
                    type = ObjectValues.ResolveType(element.GetAttribute("type"));
                }
                catch (TypeLoadException ex)
                {
                    throw new ObjectCreationException(definition.Name, ex.Message, ex);
                }

                List<XmlElement> args = Children(element).Where(e => e.LocalName == "constructor-arg").ToList();
                object instance = Construct(definition.Name, type, args, args.Select(ResolveValue).ToList());

                foreach (XmlElement property in Children(element).Where(e => e.LocalName == "property"))
                {
                    SetProperty(definition.Name, instance, property.GetAttribute("name"), ResolveValue(property));
                }

                return instance;
            }
            catch (TargetInvocationException ex)
            {
                throw new ObjectCreationException(definition.Name, ex.InnerException.Message, ex.InnerException);
            }
            catch (Exception ex) when (!(ex is ObjectCreationException) || ((ObjectCreationException)ex).ObjectName != definition.Name)
            {
                throw new ObjectCreationException(definition.Name, ex.Message, ex);
            }
            finally
            {
                inCreation.Remove(definition);
            }
        }

        private static object Construct(string name, Type type, List<XmlElement> args, List<object> values)
        {
            if (args.Count == 0 && type.IsValueType)
            {
                return Activator.CreateInstance(type);
            }

            ConstructorInfo best = null;
            object[] bestArguments = null;
            int bestScore = -1;
            foreach (ConstructorInfo constructor in type.GetConstructors(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
            {
                ParameterInfo[] parameters = constructor.GetParameters();
                int[] slots = parameters.Length == args.Count ? MatchArguments(parameters, args) : null;
                if (slots == null)
                {
                    continue;
                }

                object[] arguments = new object[parameters.Length];
                int score = constructor.IsPublic ? 1 : 0;
                bool converted = true;
                for (int i = 0; i < args.Count && converted; i++)
                {
                    Type parameterType = parameters[slots[i]].ParameterType;
                    converted = ObjectValues.TryConvert(values[i], parameterType, out arguments[slots[i]]);
                    score += values[i] != null && parameterType == values[i].GetType() ? 2 : 0;
                }

                if (converted && score > bestScore)
                {
                    best = constructor;
                    bestArguments = arguments;
                    bestScore = score;
                }
            }

            if (best == null)
            {
                throw new ObjectCreationException(name, "no constructor of " + type.FullName + " matches the " + args.Count + " constructor-arg(s) given.");
            }

            return best.Invoke(bestArguments);
        }

        // For each constructor-arg, the index of the parameter it goes to: by index or name first, then the others in order;
        // a type attribute must name the parameter's type exactly.
        private static int[] MatchArguments(ParameterInfo[] parameters, List<XmlElement> args)
        {
            int[] slots = Enumerable.Repeat(-1, args.Count).ToArray();
            bool[] taken = new bool[parameters.Length];
            for (int i = 0; i < args.Count; i++)
            {
                int slot = -1;
                if (args[i].HasAttribute("index"))
                {
                    slot = int.Parse(args[i].GetAttribute("index"));
                }
                else if (args[i].HasAttribute("name"))
                {
                    ParameterInfo parameter = parameters.FirstOrDefault(p => string.Equals(p.Name, args[i].GetAttribute("name"), StringComparison.OrdinalIgnoreCase));
                    slot = parameter == null ? -2 : parameter.Position;
                }

                if (slot == -2 || slot >= parameters.Length || (slot >= 0 && taken[slot]))
                {
                    return null;
                }

                if (slot >= 0)
                {
                    slots[i] = slot;
                    taken[slot] = true;
                }
            }

            for (int i = 0; i < args.Count; i++)
            {
                if (slots[i] < 0)
                {
                    slots[i] = Array.IndexOf(taken, false);
                    taken[slots[i]] = true;
                }

                if (args[i].HasAttribute("type") && ObjectValues.ResolveType(args[i].GetAttribute("type")) != parameters[slots[i]].ParameterType)
                {
                    return null;
                }
            }

            return slots;
        }

        // Sets a property (public or not) or a field; a <list> given for a read-only list property is added to the list it holds.
        private static void SetProperty(string name, object instance, string propertyName, object value)
        {
            object converted;
            for (Type type = instance.GetType(); type != null; type = type.BaseType)
            {
                const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly | BindingFlags.IgnoreCase;
                PropertyInfo property = type.GetProperty(propertyName, flags);
                if (property != null && property.GetSetMethod(true) != null)
                {
                    if (!ObjectValues.TryConvert(value, property.PropertyType, out converted))
                    {
                        break;
                    }

                    property.SetValue(instance, converted, null);
                    return;
                }

                IList list = property != null && value is ObjectValues.ListValue ? property.GetValue(instance, null) as IList : null;
                if (list != null)
                {
                    if (!ObjectValues.TryConvert(value, list.GetType(), out converted))
                    {
                        break;
                    }

                    foreach (object item in (IList)converted)
                    {
                        list.Add(item);
                    }

                    return;
                }

                FieldInfo field = type.GetField(propertyName, flags);
                if (field != null && ObjectValues.TryConvert(value, field.FieldType, out converted))
                {
                    field.SetValue(instance, converted);
                    return;
                }
            }

            throw new ObjectCreationException(name, "no writable property '" + propertyName + "' of " + instance.GetType().FullName + " takes the value " + ObjectValues.Describe(value) + ".");
        }

        // The value of a constructor-arg or property: a string (to convert), an object, a list of such, or null.
        private object ResolveValue(XmlElement element)
        {
            if (element.HasAttribute("value"))
            {
                return element.GetAttribute("value");
            }

            if (element.HasAttribute("ref"))
            {
                return GetObject(element.GetAttribute("ref"));
            }

            XmlElement child = Children(element).FirstOrDefault();
            if (child == null)
            {
                throw new ObjectsException("<" + element.LocalName + " name=\"" + element.GetAttribute("name") + "\"> has no value, ref or value element.");
            }

            return ResolveValueElement(child);
        }

        private object ResolveValueElement(XmlElement element)
        {
            // Elements such as set, dictionary and idref, which Spring.NET accepts, reach the
            // default case and throw, and a list's element-type attribute is ignored, so its items
            // convert only to the target's element type.
            switch (element.LocalName)
            {
                case "value":
                    return element.InnerText;
                case "null":
                    return null;
                case "ref":
                    return GetObject(element.HasAttribute("object") ? element.GetAttribute("object") : element.GetAttribute("local"));
                case "list":
                    ObjectValues.ListValue list = new ObjectValues.ListValue();
                    list.AddRange(Children(element).Select(ResolveValueElement));
                    return list;
                case "object":
                    return Create(new Definition(element.HasAttribute("id") ? element.GetAttribute("id") : "(inner " + element.GetAttribute("type") + ")", element));
                default:
                    throw new ObjectsException("<" + element.LocalName + "> is not supported as a value.");
            }
        }

        private static IEnumerable<XmlElement> Children(XmlNode node)
        {
            return node == null ? Enumerable.Empty<XmlElement>() : node.ChildNodes.OfType<XmlElement>();
        }

        private sealed class Definition
        {
            public Definition(string name, XmlElement element)
            {
                Name = name;
                Element = element;
                string scope = element.GetAttribute("scope");
                // A scope other than singleton, such as request or session, gives a new object on
                // every call here, while Spring.NET keeps such objects for each web request or
                // session.
                Singleton = scope.Length > 0 ? scope == "singleton" : element.GetAttribute("singleton") != "false";
            }

            public string Name { get; private set; }

            public XmlElement Element { get; private set; }

            public bool Singleton { get; private set; }

            public bool Created { get; set; }

            public object Instance { get; set; }
        }
    }
}
