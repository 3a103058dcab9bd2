/*
 * Provides a Model through the observable returned by Load.
 */
using UniRx;

public interface IModelLoader
{
   IObservable<Model> Load();
}
