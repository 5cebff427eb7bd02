/*
 * Provides a minimal IServiceProvider over a dictionary keyed by service type: RegisterService
 * stores one object per type, and GetService returns it, or null for a type never registered.
 * Registering the same type twice throws, because Dictionary.Add rejects duplicate keys.
 */
using System;
using System.Collections.Generic;

namespace Teltarex.VsIde.AvrStudio.Debugging.IoView
{
   class ServiceProviderHelper : IServiceProvider
   {
      Dictionary<Type, object> m_serviceObjects;

      public ServiceProviderHelper()
      {
         m_serviceObjects = new Dictionary<Type, object>();
      }

      public void RegisterService(Type serviceType, object obj)
      {
         m_serviceObjects.Add(serviceType, obj);
      }


      public object GetService(Type serviceType)
      {
         if(m_serviceObjects.ContainsKey(serviceType))
         {
            return m_serviceObjects[serviceType];
         }
         return null;
      }
   }
}
