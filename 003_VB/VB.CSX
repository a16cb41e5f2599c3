<?xml version="1.0" encoding="utf-8"?>
<connection default="SampleA" version="0">
  <database name="SampleA" typename="ODBC">
    <param name="_isDataSource" value="True" />
    <param name="_dataSource" value="SampleA" />
  </database>
</connection>
