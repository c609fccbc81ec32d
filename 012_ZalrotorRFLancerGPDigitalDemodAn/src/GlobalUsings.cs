// The GP enums (GPModulationType, GPFilterType, ...) are the wrapper's copy in 014.
global using Zalrotor.RF.Lancer.DSPLWrapper;
