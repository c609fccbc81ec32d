// Keywords (upper-case part = short form) of the analog demodulation settings that AMFMPMGlobals maps.

public enum TraceProcessingTypes { NORMal }

public enum TraceDetectionTypes { AVERage, POSitive, NEGative }

public enum CarrAmplDetectionTypes { AVERage, MEDian }

public enum CarrierFreqDetectionTypes { MANual, AUTo }

public enum PhaseDetectionTypes { MANual, AUTo }

public enum MaxTracePointsNumeric { ONEK, TENK, HUNDredk, NDECimate, NEVerdecimate }
