// Stand-in for Realm: objects kept per type by primary key, queried with LINQ, written in transactions
// and saved to a JSON file in the app's data folder, so they survive a restart of the app.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace Realms
{
    /// <summary>
    /// Unlike Realm, which throws when Add or Remove runs outside a write transaction, this stub
    /// accepts writes at any time. Removing an object it does not hold is silently ignored here,
    /// while Realm throws for an unmanaged object.
    /// </summary>
    public class RealmObject
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class PrimaryKeyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All)]
    public class PreserveAttribute : Attribute
    {
    }

    public class RealmDuplicatePrimaryKeyValueException : Exception
    {
        public RealmDuplicatePrimaryKeyValueException(string message) : base(message)
        {
        }
    }

    public class Transaction : IDisposable
    {
        private readonly Realm _realm;
        private readonly string _copia;
        private bool _fechada;

        internal Transaction(Realm realm, string copia)
        {
            _realm = realm;
            _copia = copia;
        }

        public void Commit()
        {
            _fechada = true;
            _realm.Salvar();
        }

        /// <summary>
        /// A transaction disposed without Commit leaves the objects as they were when it began.
        /// </summary>
        public void Dispose()
        {
            if (!_fechada && _realm.Texto() != _copia)
                _realm.Carregar(_copia);
            _fechada = true;
        }
    }

    public class Realm
    {
        private Dictionary<Type, IList> _objetos = new Dictionary<Type, IList>();

        public string DatabasePath { get; }

        private Realm(string caminho)
        {
            DatabasePath = caminho;
            if (File.Exists(caminho))
                Carregar(File.ReadAllText(caminho));
        }

        public static Realm GetInstance(string databasePath = null) =>
            new Realm(databasePath ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "default.realm"));

        public Transaction BeginWrite() => new Transaction(this, Texto());

        public IQueryable<T> All<T>() where T : RealmObject => Lista<T>().AsQueryable();

        /// <summary>
        /// With update, an object whose primary key is stored already is copied onto the stored one;
        /// without it, the same key is an error.
        /// </summary>
        public T Add<T>(T obj, bool update = false) where T : RealmObject
        {
            var lista = Lista<T>();
            var chave = Chave(typeof(T));
            var existente = chave == null ? null : lista.FirstOrDefault(x => Equals(chave.GetValue(x), chave.GetValue(obj)));
            if (existente == null)
            {
                lista.Add(obj);
                return obj;
            }
            if (!update)
                throw new RealmDuplicatePrimaryKeyValueException($"{typeof(T).Name} com a chave {chave.GetValue(obj)} já existe.");
            foreach (var propriedade in typeof(T).GetProperties().Where(x => x.CanRead && x.CanWrite))
                propriedade.SetValue(existente, propriedade.GetValue(obj));
            return existente;
        }

        public void Remove(RealmObject obj)
        {
            if (_objetos.TryGetValue(obj.GetType(), out var lista))
                lista.Remove(obj);
        }

        public void RemoveRange<T>(IQueryable<T> range) where T : RealmObject
        {
            foreach (var obj in range.ToList())
                Remove(obj);
        }

        public void RemoveAll(string className)
        {
            foreach (var tipo in _objetos.Keys.Where(x => x.Name == className))
                _objetos[tipo].Clear();
        }

        private List<T> Lista<T>()
        {
            if (!_objetos.TryGetValue(typeof(T), out var lista))
                _objetos[typeof(T)] = lista = new List<T>();
            return (List<T>)lista;
        }

        private static PropertyInfo Chave(Type tipo) =>
            tipo.GetProperties().FirstOrDefault(x => x.GetCustomAttribute<PrimaryKeyAttribute>() != null);

        internal string Texto() =>
            JsonConvert.SerializeObject(_objetos.ToDictionary(x => x.Key.AssemblyQualifiedName, x => x.Value));

        internal void Salvar() => File.WriteAllText(DatabasePath, Texto());

        internal void Carregar(string texto)
        {
            var objetos = new Dictionary<Type, IList>();
            foreach (var item in JsonConvert.DeserializeObject<Dictionary<string, Newtonsoft.Json.Linq.JArray>>(texto))
            {
                var tipo = Type.GetType(item.Key);
                if (tipo != null)
                    objetos[tipo] = (IList)item.Value.ToObject(typeof(List<>).MakeGenericType(tipo));
            }
            _objetos = objetos;
        }
    }
}
