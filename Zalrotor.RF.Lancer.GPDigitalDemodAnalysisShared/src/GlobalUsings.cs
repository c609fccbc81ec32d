// The GP enums (GPModulationType, GPFilterType, ...) are the wrapper's copy in Zalrotor.RF.Lancer.DSPLWrapperShared.
global using Zalrotor.RF.Lancer.DSPLWrapper;
