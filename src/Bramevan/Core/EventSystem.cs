/*
 * Finds types marked with SystemBaseAttribute in a fixed set of loaded assemblies and indexes them
 * by the attribute's AttributeType. For each entity type it also caches the public methods marked
 * with CustomMethod, grouped by CustomMethodType. Registering an entity links it to its type's
 * cached map and queues it for Update or LateUpdate when it has such methods. Dispatch calls the
 * matching methods by reflection. Each update pass drains one queue into a spare, leaving disposed
 * entities behind, then swaps the two. Dispose drops the lazily created singleton.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Bramevan.UTool;
using Bramevan.Core;

namespace Bramevan.Core
{
    using Utility;

    public sealed class EventSystem : IDisposable
    {
        /// <summary>
        /// Dispose sets this to null, so the next Instance access builds a new system and scans the
        /// assemblies again.
        /// </summary>
        private static EventSystem instance;

        // 全局单例
        public static EventSystem Instance
        {
            get
            {
                if (instance == null)
                {
                    // Only assemblies already loaded at this first access are scanned; later ones
                    // must be passed to Add.
                    instance = new EventSystem();
                }

                return instance;
            }
        }

        /// <summary>
        /// Keys are the assembly's simple name plus ".dll", e.g. "Bramevan.Core.dll", matching the
        /// names checked in the constructor.
        /// </summary>
        private readonly Dictionary<string, Assembly> _assemblies = new Dictionary<string, Assembly>();
        private readonly UnOrderMultiMapSet<Type, Type> _typesByAttribute = new UnOrderMultiMapSet<Type, Type>();
        /// <summary>
        /// Each phase has two queues: the live one is drained each pass, survivors go into the
        /// spare, and the two are swapped afterwards.
        /// </summary>
        private Queue<Entity> _updates = new Queue<Entity>();
        private Queue<Entity> _updates2 = new Queue<Entity>();
        private Queue<Entity> _lateUpdates = new Queue<Entity>();
        private Queue<Entity> _lateUpdates2 = new Queue<Entity>();
        /// <summary>
        /// Entities of the same runtime type share one map object from typeMethods, so changing a
        /// map here changes it for every entity of that type.
        /// </summary>
        private readonly Map<Entity, Map<CustomMethodType, List<MethodInfo>>> entityMethods = new Map<Entity, Map<CustomMethodType, List<MethodInfo>>>();
        private readonly Map<Type, Map<CustomMethodType, List<MethodInfo>>> typeMethods = new Map<Type, Map<CustomMethodType, List<MethodInfo>>>();
        private EventSystem()
        {
            // The match is exact, so any other assembly must be added explicitly through Add.
            string[] dll = new string[]
            {
                "Bramevan.Core.dll",
                "Bramevan.Mono.dll",
                "Bramevan.GameData.dll",
            };

            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                string name = assembly.GetName().Name + ".dll";
                if (!dll.Contains(name))
                {
                    continue;
                }

                Add(assembly);
            }
        }

        /// <summary>
        /// Returns null for an unknown key; the key needs the ".dll" suffix.
        /// </summary>
        public Assembly GetAssembly(string key)
        {
            if (this._assemblies.ContainsKey(key))
                return this._assemblies[key];
            return null;
        }
        

        public void Add(Assembly assembly)
        {
            this._assemblies[assembly.GetName().Name + ".dll"] = assembly;
            foreach (Type type in assembly.GetTypes())
            {
                foreach (SystemBaseAttribute attribute in type.GetCustomAttributes<SystemBaseAttribute>())
                {
                    // The key is attribute.AttributeType, not the attribute's own class, so
                    // different attribute classes can file types under one key.
                    this._typesByAttribute.Add(attribute.AttributeType, type);
                }
            }
        }

        public HashSet<Type> GetTypes(Type systemAttributeType)
        {
            if (!this._typesByAttribute.ContainsKey(systemAttributeType))
            {
                // On a miss a fresh empty set is returned and nothing is stored; on a hit the
                // stored set itself is returned.
                return new HashSet<Type>();
            }

            return this._typesByAttribute[systemAttributeType];
        }

        public List<Type> GetTypes()
        {
            // Rebuilt from every added assembly on each call; nothing is cached.
            List<Type> result = new List<Type>();
            foreach (Assembly assembly in this._assemblies.Values)
            {
                result.AddRange(assembly.GetTypes());
            }

            return result;
        }

        public Map<CustomMethodType, List<MethodInfo>> GetCustomMethod(Entity component)
        {
            // Uses the runtime type, so methods declared on the derived class and inherited public
            // ones are found.
            Type type = component.GetType();
            if (this.typeMethods.TryGetValue(type, out Map<CustomMethodType, List<MethodInfo>> methodMap))
            {
                return methodMap;
            }

            methodMap = new Map<CustomMethodType, List<MethodInfo>>();
            MethodInfo[] methods = type.GetMethods();
            for (int i = 0; i < methods.Length; i++)
            {
                // A method may carry several marks and is listed once under each.
                foreach (CustomMethod customMethod in methods[i].GetCustomAttributes<CustomMethod>())
                {
                    if (!methodMap.TryGetValue(customMethod.CustomMethodType, out var list))
                    {
                        list = new List<MethodInfo>();
                        methodMap.Add(customMethod.CustomMethodType, list);
                    }

                    list.Add(methods[i]);
                }
            }

            // Cached even when empty, so a type with no marked methods is never scanned twice.
            this.typeMethods.Add(type, methodMap);
            return methodMap;
        }

        public void RegisterSystem(Entity component, bool isRegister = true)
        {
            if (!isRegister)
            {
                Remove(component);
                return;
            }

            // Registering again is ignored, and an entity still queued from an earlier registration
            // is not queued again, so an entity is never queued twice.
            if (this.entityMethods.ContainsKey(component))
            {
                return;
            }

            Map<CustomMethodType, List<MethodInfo>> methodMap = GetCustomMethod(component);
            this.entityMethods.Add(component, methodMap);

            methodMap.Begin();
            while (methodMap.Next())
            {
                // Contains does a linear search of both queues, so a queued entity is skipped
                // whichever queue it currently sits in.
                if (methodMap.Key == CustomMethodType.Update && !this._updates.Contains(component) && !this._updates2.Contains(component))
                {
                    this._updates.Enqueue(component);
                }

                if (methodMap.Key == CustomMethodType.LateUpdate && !this._lateUpdates.Contains(component) && !this._lateUpdates2.Contains(component))
                {
                    this._lateUpdates.Enqueue(component);
                }
            }
        }

        /// <summary>
        /// Only the method lookup is cleared. The entity stays in the update queues until it is
        /// disposed, and Dispatch then finds nothing to call. Registering it again does not queue it
        /// a second time.
        /// </summary>
        public void Remove(Entity entity)
        {
            this.entityMethods.Remove(entity);
        }

        public Map<CustomMethodType, List<MethodInfo>> Get(Entity entity)
        {
            Map<CustomMethodType, List<MethodInfo>> dict = null;
            this.entityMethods.TryGetValue(entity, out dict);
            return dict;
        }

        public bool IsRegister(Entity entity)
        {
            return this.entityMethods.ContainsKey(entity);
        }

        /// <summary>
        /// data becomes the argument array for every Awake method, so its count and types must fit
        /// each method's parameters, or Invoke throws and the error is logged here.
        /// </summary>
        public void Awake(Entity component, params object[] data)
        {
            try
            {
                Dispatch(component, CustomMethodType.Awake, data);
            }
            catch (Exception e)
            {
                LogTool.Exception(e);
            }
        }

        /// <summary>
        /// Exceptions are not caught here: the first failing method stops the rest and the
        /// exception reaches the caller, wrapped by Invoke in TargetInvocationException.
        /// </summary>
        public void Dispatch(Entity component,CustomMethodType customMethodType, params object[] data)
        {
            var methodDict = Get(component);
            if (methodDict == null)
            {
                return;
            }

            if (methodDict.TryGetValue(customMethodType, out List<MethodInfo> methodInfos))
            {
                for (int i = 0; i < methodInfos.Count; i++)
                {
                    methodInfos[i].Invoke(component, data);
                }
            }
        }

        public void Destroy(Entity component)
        {
            try
            {
                // Null data means each Destroy method is called with no arguments.
                Dispatch(component, CustomMethodType.Destroy, null);
            }
            catch (Exception e)
            {
                LogTool.Exception(e);
            }
        }

        public void Update()
        {
            // Example: queue [A, B] with B disposed leaves the spare as [A], and after the swap
            // only A is in the queue. An entity queued during this loop is handled in the same
            // pass, because Count is checked again.
            while (this._updates.Count > 0)
            {
                Entity entity = this._updates.Dequeue();
                if (entity.IsDisposed)
                {
                    continue;
                }
                // The entity is requeued before dispatch, so it stays scheduled even when IsUpdate
                // is false or its Update throws.
                this._updates2.Enqueue(entity);

                try
                {
                    if (entity.IsUpdate())
                    {
                        this.Dispatch(entity, CustomMethodType.Update, null);
                    }
                }
                catch (Exception e)
                {
                    // The error is logged and the loop goes on to the next entity.
                    LogTool.Error(e);
                }
            }

            // After the swap the drained queue becomes the spare for the next pass.
            ObjectHelper.Swap(ref this._updates, ref this._updates2);
        }

        public void LateUpdate()
        {
            while (this._lateUpdates.Count > 0)
            {
                Entity entity = this._lateUpdates.Dequeue();
                if (entity.IsDisposed)
                {
                    continue;
                }
                // Requeued before dispatch, for the same reason as in Update.
                this._lateUpdates2.Enqueue(entity);

                try
                {


                    if (entity.IsUpdate())
                    {
                        Dispatch(entity, CustomMethodType.LateUpdate, null);
                    }
                }
                catch (Exception e)
                {
                    LogTool.Exception(e);
                }
            }

            ObjectHelper.Swap(ref this._lateUpdates, ref this._lateUpdates2);
        }


        public void Dispose()
        {
            // Only the static reference is cleared; this object's queues and caches are not
            // touched.
            instance = null;
        }

    }

}
