/*
 * Array-valued parameter with indexed and whole-array access. Writes go through SetValue overloads
 * taking an RSAArray or a plain array, or through SetValueElement for one index, and each returns
 * a SetVal.
 */
namespace Zalrotor.RF.RSA.Shared
{
    using Zalrotor.RF.Lancer;

    public interface IArrayParameter<T> : IParameter, IDisposed2, IDefaultable
    {
        T this[int index] { get; set; }

        int Count {get; set;}

        event System.EventHandler ValueChanged;

        event System.EventHandler CountChanged;
        
        SetVal SetValue(RSAArray<T> val);
        
        SetVal SetValue(T[] val);

        SetVal SetValueElement(int index, T val);
        
        void Clear();
       
        RSAArray<T> GetValue();
        RSAArray<T> GetDefault();
        void GetDefault(ref RSAArray<T> val);
    }
}
